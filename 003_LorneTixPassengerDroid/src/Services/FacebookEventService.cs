/*
 * Sends analytics events through a Facebook App Events logger created from the given context. Each
 * logging method wraps its work in a try block and reports any exception to App Center Crashes
 * instead of throwing. Because of that, a logging failure does not reach the caller.
 */
using System;
using LorneTix.Passenger.Services;
using Android.Content;
using Android.OS;
using Java.Math;
using Java.Util;
using Microsoft.AppCenter.Crashes;
using Xamarin.Facebook.AppEvents;

namespace LorneTix.Passenger.Droid.Services
{
    public class FacebookEventService : IFacebookEventService
    {
        private readonly AppEventsLogger _logger;
        
        public FacebookEventService (ContextWrapper ctx) {
            _logger = AppEventsLogger.NewLogger (ctx);
        }

        public void LogCompletedRegistration () {
            try {
                _logger.LogEvent ("fb_mobile_complete_registration");
            }
            catch (Exception ex) {
                Crashes.TrackError (ex);
            }
        }

        /// <summary>
        /// Logs a booking as a purchase, tagged with content type "ct_booking" and an id chosen by
        /// bookNow. For example, bookNow true with amount 12.5 logs 12.5 EUR with id
        /// "cid_book_now". An unknown currency code makes Currency.GetInstance throw, and that
        /// exception is caught below.
        /// </summary>
        public void LogBooking (bool bookNow, double purchaseAmount, string currency = "EUR") {
            try {
                var parameters = new Bundle ();
                parameters.PutString ("fb_content_type", "ct_booking");
                parameters.PutString ("fb_content_id", (bookNow ? "cid_book_now" : "cid_book_later"));
                _logger.LogPurchase (BigDecimal.ValueOf (purchaseAmount), Currency.GetInstance (currency), parameters);
            }
            catch (Exception ex) {
                Crashes.TrackError (ex);
            }
        }
        
        /// <summary>
        /// Has the same shape as LogBooking, but the caller's offerId becomes the content id under
        /// a fixed content type.
        /// </summary>
        public void LogOffer (string offerId, double purchaseAmount, string currency = "EUR") {
            try {
                var parameters = new Bundle ();
                parameters.PutString ("fb_content_type", "ct_aegean_food");
                parameters.PutString ("fb_content_id", offerId);
                _logger.LogPurchase (BigDecimal.ValueOf (purchaseAmount), Currency.GetInstance (currency), parameters);
            }
            catch (Exception ex) {
                Crashes.TrackError (ex);
            }
        }
        
        /// <summary>
        /// Logs a content-view event whose type and id both come from the caller. No purchase
        /// amount is attached.
        /// </summary>
        public void LogContentView (string contentType, string contentId) {
            try {
                var parameters = new Bundle ();
                parameters.PutString ("fb_content_type", contentType);
                parameters.PutString ("fb_content_id", contentId);
                _logger.LogEvent ("fb_mobile_content_view", parameters);
            }
            catch (Exception ex) {
                Crashes.TrackError (ex);
            }
        }
    }
}
