/*
 * Updates Google Maps pins and polylines on Android by working directly on their native marker and
 * polyline objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Controls;
using LorneTix.Passenger.Services;
using Android.Gms.Maps.Model;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using IMapService = LorneTix.Passenger.Services.IMapService;
using LatLng = Android.Gms.Maps.Model.LatLng;
using Marker = Android.Gms.Maps.Model.Marker;

namespace LorneTix.Passenger.Droid.Services
{
    public class MapService : IMapService
    {
        public void UpdatePin(Pin pin, Position position, float bearing)
        {
            var marker = pin.NativeObject as Marker;
            // A pin that has not been rendered yet has no native marker, so the call returns
            // without doing anything.
            if (marker == null) return;
            // After a 500 ms delay, work is marshalled back to the main thread, where views and
            // markers may be touched.
            Task.Delay(500)
                .ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The cast requires the pin's icon to wrap a BindingPinView. Showing and
                        // then hiding the info window leaves it hidden, as it was before.
                        var bpv = (BindingPinView) pin.Icon.View;
                        bpv.Invalidate ();
                        marker.ShowInfoWindow ();
                        marker.HideInfoWindow ();
                    });
                });
        }

        public void UpdatePoints(Xamarin.Forms.GoogleMaps.Polyline polyline, List<Position> points)
        {
            // The cast requires the polyline to be on the map already and to have its native
            // object.
            var nativePolyline = (Android.Gms.Maps.Model.Polyline) polyline.NativeObject;
            // Replaces every native point with the given points.
            nativePolyline.Points = points
                .Select(x => new LatLng(x.Latitude, x.Longitude))
                .ToList();
        }
    }
}
