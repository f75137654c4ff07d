// Stand-in for Microsoft.AppCenter.Crashes: TrackError writes the handled error to the device log.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials.Hosting;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            try
            {
                var text = exception == null ? "(null)" : exception.GetType().FullName + ": " + exception.Message;
                if (exception?.InnerException != null)
                {
                    text += " ---> " + exception.InnerException.GetType().FullName + ": " + exception.InnerException.Message;
                }

                if (properties != null && properties.Count > 0)
                {
                    text += " {" + string.Join(", ", properties.Select(x => x.Key + "=" + x.Value)) + "}";
                }

                DeviceHost.Log("crash", text);
            }
            catch (Exception)
            {
                // Tracking an error never fails the caller.
            }
        }
    }
}
