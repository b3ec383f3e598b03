/*
 * Holds the records a scrape produces: a LeadTarget is a found listing (external id, name, URL,
 * tool code, keyword), a Lead adds the phone found for it, and a Log is a timestamped message
 * marked as an error or not.
 */
using System;

namespace Obsalin;

public class LeadTarget
{
    public string ExtId { get; set; }

    public string Name { get; set; }

    public string Url { get; set; }

    public string ToolCode { get; set; }

    public string Keyword { get; set; }

    public LeadTarget(string extId, string name, string url, string toolCode, string keyword)
    {
        this.ExtId = extId;
        this.Name = name;
        this.Url = url;
        this.ToolCode = toolCode;
        this.Keyword = keyword;
    }
}

public class Lead : LeadTarget
{
    public string Phone { get; set; }

    public Lead(string extId, string name, string url, string toolCode, string keyword, string phone)
        : base(extId, name, url, toolCode, keyword)
    {
        this.Phone = phone;
    }
}

public class Log
{
    /// <summary>
    /// Taken when the log object is created, in local time.
    /// </summary>
    public DateTime Time { get; set; } = DateTime.Now;

    public string Message { get; set; }

    public string Type { get; set; }

    public bool IsError { get; set; }

    public Log(string message, string type, bool isError)
    {
        this.Message = message;
        this.Type = type;
        this.IsError = isError;
    }
}
