/*
 * Pairs a resource type and id with a status and a raw JSON string payload.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class ClientStatusViewModel
    {
        public string ResourceType { get; set; }
        public long ResourceId { get; set; }
        public string Status { get; set; }
        public string JsonData { get; set; }
    }
}
