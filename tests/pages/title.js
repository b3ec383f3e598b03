document.write('<div class="item-status--premium"><h2>Car</h2></div>')
