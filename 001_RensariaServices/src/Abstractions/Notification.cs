/*
 * Wraps a key-value payload and reads its "Type" entry as a string.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Rensaria.Services.Abstractions
{
    public class Notification
    {
        private readonly IDictionary<string, object> _data;

        /// <summary>
        /// Throws KeyNotFoundException when "Type" is absent and InvalidCastException when its
        /// value is not a string.
        /// </summary>
        public string Type()
        {
            return (string)_data["Type"];
        }

        public Notification(IDictionary<string, object> data)
        {
            _data = data;
        }
    }
}
