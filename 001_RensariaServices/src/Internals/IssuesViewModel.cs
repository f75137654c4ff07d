/*
 * Describes an issue entry with an id, a text and an untyped list of issues. Also describes a
 * report that links a job id, an issue id and a message.
 */
using System.Collections.Generic;

namespace Rensaria.Services.Internals
{
    public class IssuesViewModel
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public List<object> Issues { get; set; }
    }

    public class ReportIssueViewModel
    {
        public string JobUId { get; set; }
        public int IssueId { get; set; }
        public string Message { get; set; }
    }
}
