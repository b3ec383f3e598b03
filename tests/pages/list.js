document.write('<div class="performance"><a class="button" href="#">Car</a></div>')
