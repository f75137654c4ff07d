/*
 * Wraps the booking backend's REST endpoints behind the account, authentication, client, driver,
 * helper, messaging and offer service interfaces, building a Refit client per call from the stored
 * environment and, for authorized calls, the stored access token. Login and registration read an
 * optional environment prefix from the username or phone number, call the matching server, then
 * persist that environment so later calls without an explicit URL reach the same server. Session
 * state lives only in the injected settings service and is read on every access. Most methods
 * route Refit's ApiException through HandleApiExceptionAsync to map status codes to typed
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Exceptions;
using Rensaria.Services.Internals;
using Rensaria.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Refit;


namespace Rensaria.Services
{
    /// <summary>
    /// Holds no HTTP client between calls: GetService and GetServiceAuthorized build a new Refit
    /// proxy for every request, so a changed ServerUrl, LocalEnvironmentUrl, Environment or access
    /// token takes effect on the very next call without any reset step.
    /// </summary>
    public class ApiServices : IAccountService, IAuthenticationService, IClientService, IDriverService, IHelperService, IMessagingService, IOfferService
    {
        /// <summary>
        /// Plugged into both RefitSettings instances so every DateTime that Refit writes into a URL
        /// path or query string uses one fixed, culture-independent layout.
        /// </summary>
        public class UrlParameterFormatter : DefaultUrlParameterFormatter
        {
            public override string Format(object parameterValue, ICustomAttributeProvider attributeProvider, Type type)
            {
                // A null value is returned as null here, before the type check, so the base
                // formatter never sees it.
                if (parameterValue == null) return null;
                // The pattern writes the DateTime's own clock values with no Kind conversion; 'T'
                // and 'Z' are copied as literal characters. A value whose time is 14:05:09.25
                // comes out as the yyyy-MM-dd date, then "T14:05:09.250Z", even if the value is
                // local time. A boxed DateTime? that has a value boxes as DateTime, so it also
                // takes this branch.
                if (parameterValue is DateTime) return ((DateTime)parameterValue).ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);

                // Every other type, including enums, numbers and strings, keeps Refit's default
                // formatting.
                return base.Format(parameterValue, attributeProvider, type);
            }
        }

        /// <summary>
        /// Immutable result of ExtractEnvironmentAndValue: Environment is null when no prefix was
        /// recognised, and Value is then the whole input.
        /// </summary>
        public class EnvironmentAndValue
        {
            public string Environment { get; }
            public string Value { get; }

            public EnvironmentAndValue(string environment, string value)
            {
                Environment = environment;
                Value = value;
            }
        }

        /// <summary>
        /// Environment names. GetServiceUrl treats EnvLocal specially; the others, and any other
        /// name taken from a colon prefix, are inserted into ServerUrl after a dash.
        /// </summary>
        public const string EnvDev = "dev";
        public const string EnvDev2 = "dev2";
        public const string EnvLocal = "local";
        public const string EnvTest = "test";
        public const string EnvStage = "stage";

        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Not anchored, so the match can start anywhere in the input and any text before it is
        /// dropped. The env group takes only lowercase letters and digits, and val is greedy to the
        /// end of the string. "dev:a:b" gives env "dev" and value "a:b"; "Test:x" gives env "est"
        /// because the capital T cannot match.
        /// </summary>
        private static readonly Regex EnvironmentRegEx = new Regex("(?<env>[a-z0-9]+):(?<val>.*)", RegexOptions.Compiled);
        /// <summary>
        /// Alternative prefix form using digits and '#'; the digit string must be a key of NumToEnv
        /// to count, and the match is not anchored either.
        /// </summary>
        private static readonly Regex EnvironmentRegExV2 = new Regex("(?<env>[0-9]+)#(?<val>.*)", RegexOptions.Compiled);

        /// <summary>
        /// Lookup for the '#' form only. Exactly these five digit strings are recognised; any other
        /// digit string yields no environment.
        /// </summary>
        private static readonly Dictionary<string, string> NumToEnv = new Dictionary<string, string>
        {
            { "56225", EnvLocal },
            { "338", EnvDev },
            { "3382", EnvDev2 },
            { "8378", EnvTest },
            { "78243", EnvStage },
        };

        /// <summary>
        /// Tries the colon form first and the '#' form second, returning the first usable match.
        /// "stage:alice" gives (stage, alice); "78243#5551234" gives (stage, 5551234); "5551234"
        /// gives (null, 5551234). The colon form does not check the name against the constants, so
        /// "foo:bar" yields environment "foo".
        /// </summary>
        public static EnvironmentAndValue ExtractEnvironmentAndValue(string input)
        {
            var match = EnvironmentRegEx.Match(input);
            if (match.Success)
            {
                return new EnvironmentAndValue(match.Groups["env"].Value, match.Groups["val"].Value);
            }

            // Reached only when no colon pattern matched. Because digits are allowed in the first
            // pattern, "338:123" never gets here and yields the raw environment "338", not "dev".
            match = EnvironmentRegExV2.Match(input);
            if (match.Success)
            {
                var environmentDigits = match.Groups["env"].Value;
                // Unknown digits such as "999#123" fall through to the final return, which keeps
                // the whole original string, including "999#", as the value.
                if (NumToEnv.ContainsKey(environmentDigits))
                {
                    return new EnvironmentAndValue(NumToEnv[environmentDigits], match.Groups["val"].Value);
                }
            }

            // No recognised prefix: the environment is null and the input is passed on unchanged.
            return new EnvironmentAndValue(null, input);
        }


        public ApiServices(ISettingsService settingsService)
        {
            // The settings service is the only storage this class uses; every property below reads
            // or writes it by key on each access.
            _settingsService = settingsService;
        }

        /// <summary>
        /// Builds the base URL for an environment name. With environment "test", the {0}
        /// placeholder in ServerUrl becomes "-test"; with null or empty it becomes empty, because
        /// string.Format writes a null argument as an empty string.
        /// </summary>
        private string GetServiceUrl(string environment)
        {
            // EnvLocal bypasses ServerUrl entirely and returns LocalEnvironmentUrl unformatted.
            if (environment == EnvLocal) return LocalEnvironmentUrl;

            // The condition passes the empty or null value itself rather than "-" plus nothing, so
            // the placeholder disappears with no stray dash.
            return string.Format(ServerUrl, string.IsNullOrEmpty(environment) ? environment : "-" + environment);
        }

        /// <summary>
        /// Builds a Refit proxy that sends no access token. It is used for the token endpoint,
        /// registration, password reset, verification and the unauthenticated configuration and
        /// service lookups.
        /// </summary>
        private T GetService<T>(string url = null)
        {
            // The JSON serializer writes enums by name through StringEnumConverter, converts
            // DateTime values to UTC before applying DateFormatString, and uses the invariant
            // culture. Body dates are therefore UTC-converted, while URL dates from
            // UrlParameterFormatter are written as given.
            var refitSettings = new RefitSettings()
            {
                UrlParameterFormatter = new UrlParameterFormatter(),
                ContentSerializer = new NewtonsoftJsonContentSerializer(
                new JsonSerializerSettings()
                {
                    Culture = CultureInfo.InvariantCulture,
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                    DateFormatString = "yyyy-MM-ddTHH:mm:ss.fffZ",
                    Converters = { new StringEnumConverter() }
                })
            };

            // An explicit url wins; Login and CheckAndInitiateRegistration pass one because
            // Environment has not been saved yet at that point. Otherwise the stored Environment
            // picks the server.
            return RestService.For<T>(url ?? GetServiceUrl(Environment), refitSettings);
        }

        /// <summary>
        /// Same settings as GetService plus an authorization header value getter; each call again
        /// creates its own proxy.
        /// </summary>
        private T GetServiceAuthorized<T>(string url = null)
        {
            // The lambda reads UserAccessToken when the request is sent, so a token renewed by
            // RefreshToken is used at once. After Logout it yields an empty string.
            var refitSettings = new RefitSettings()
            {
                UrlParameterFormatter = new UrlParameterFormatter(),
                ContentSerializer = new NewtonsoftJsonContentSerializer(
                        new JsonSerializerSettings()
                        {
                            Culture = CultureInfo.InvariantCulture,
                            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                            DateFormatString = "yyyy-MM-ddTHH:mm:ss.fffZ",
                            Converters = { new StringEnumConverter() }
                        }),
                AuthorizationHeaderValueGetter = (request, cancellationToken) => new ValueTask<string>(UserAccessToken)
            };

            return RestService.For<T>(url ?? GetServiceUrl(Environment), refitSettings);
        }

        /// <summary>
        /// Shorthand for the try/catch block repeated across this class. Only ApiException is
        /// mapped; network or serialization exceptions propagate unchanged.
        /// </summary>
        private async Task SafeExecute(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Generic form for calls that return a value; the awaited result is returned unchanged on
        /// success.
        /// </summary>
        private async Task<T> SafeExecute<T>(Func<Task<T>> func)
        {
            try
            {
                return await func();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Maps an ApiException to the exception callers should see: 401 and 403 become
        /// UnauthorizedAccessException, 400 a ClientException, 402 a BusinessException, and any
        /// other status a plain Exception.
        /// </summary>
        private async Task<Exception> HandleApiExceptionAsync(ApiException exception)
        {
            if (exception.StatusCode == HttpStatusCode.Forbidden || exception.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Thrown here instead of returned, so in the callers' "throw await" pattern the
                // exception leaves the await and the caller's own throw is skipped; no response
                // details are kept.
                throw new UnauthorizedAccessException();
            }
            if (exception.StatusCode == HttpStatusCode.BadRequest)
            {
                // Built from the ApiException by ClientException.From.
                return ClientException.From(exception);
            }

            if (exception.StatusCode == HttpStatusCode.PaymentRequired)
            {
                // Async because BusinessException.FromApiExceptionAsync is awaited before the
                // result is returned.
                return await BusinessException.FromApiExceptionAsync(exception);
            }

            // The response body becomes the message and the ApiException is kept as the inner
            // exception, so the status code stays reachable.
            return new Exception(exception.Content, exception);
        }

        /// <summary>
        /// Reads a raw HttpResponseMessage body as JSON of type T. It is used by the methods whose
        /// Refit calls return the response object instead of throwing ApiException.
        /// </summary>
        private static async Task<T> GetContentAs<T>(HttpResponseMessage responseMessage)
        {
            var content = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The content is disposed right after reading, so the body cannot be read again from
            // the same response.
            responseMessage.Content.Dispose();

            // An empty body gives default(T), which is null for reference types. A body of
            // "\"abc\"" deserialized as string gives abc.
            return string.IsNullOrEmpty(content) ? default : JsonConvert.DeserializeObject<T>(content);
        }

        /// <summary>
        /// With useLocal true a profile cached in settings is returned without a request; with
        /// useLocal false, or when the cache is empty, the server copy is fetched and cached.
        /// </summary>
        public async Task<UserProfileViewModel> GetUserProfile(bool useLocal = true)
        {
            try
            {
                if (useLocal)
                {
                    // Logout writes an empty string to this key, which counts as a cache miss
                    // here.
                    var profileJson = _settingsService.GetValueOrDefault("userProfile", string.Empty);
                    if (!string.IsNullOrEmpty(profileJson))
                    {
                        return JsonConvert.DeserializeObject<UserProfileViewModel>(profileJson);
                    }
                }
                // Requires a stored access token; a 401 or 403 reaches the catch below and becomes
                // UnauthorizedAccessException.
                var profile = await GetServiceAuthorized<IAccountApi>().GetUserProfile();
                // Only this line and Logout write the cache key in this class, so after
                // UpdateProfile the new data is returned only by a call with useLocal false.
                _settingsService.AddOrUpdateValue("userProfile", JsonConvert.SerializeObject(profile));
                return profile;
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// The Refit call returns the raw response, so status codes are checked here by hand rather
        /// than caught as ApiException.
        /// </summary>
        public async Task<string> UpdateProfile(UpdateProfileViewModel model)
        {
            var responseMessage = await GetServiceAuthorized<IAccountApi>().UpdateProfile(model);

            if (responseMessage.IsSuccessStatusCode)
            {
                // On success the body is returned as raw text, not JSON-decoded as in
                // UploadProfilePhoto or the SMS methods.
                using (responseMessage.Content)
                {
                    return await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            else
            {
                if (responseMessage.StatusCode == HttpStatusCode.Conflict)
                {
                    using (responseMessage.Content)
                    {
                        var content = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // Exact, case-sensitive comparison with the whole body; any other 409 body
                        // becomes the exception message as it stands.
                        if (content == "ERRMSG_EMAIL_IN_USE")
                        {
                            throw new Exception("Error updating profile. Email exists.");
                        }
                        else
                        {
                            throw new Exception(content);
                        }
                    }
                }

                if (responseMessage.StatusCode == HttpStatusCode.BadRequest)
                {
                    // A 400 body is decoded as a TokenErrorResponse and its Error and
                    // ErrorDescription go into the ClientException.
                    var errorContent = await GetContentAs<TokenErrorResponse>(responseMessage);
                    throw new ClientException(errorContent.Error, errorContent.ErrorDescription);
                }

                // Every other failing status, including 401 and 403, becomes a plain Exception
                // carrying the body text.
                using (responseMessage.Content)
                {
                    throw new Exception(await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
        }

        /// <summary>
        /// Sends the stream as a multipart file part; the caller keeps ownership of the stream,
        /// which is not disposed here.
        /// </summary>
        public async Task<string> UploadProfilePhoto(Stream stream, string filename)
        {
            try
            {
                // The MIME subtype comes from the file extension with its dot removed: "me.png"
                // gives "image/png", "me.JPG" gives "image/JPG" with case kept, and a name without
                // an extension gives "image/".
                var contentType = "image/" + Path.GetExtension(filename).Trim('.');
                var result = await GetServiceAuthorized<IAccountApi>().UploadProfilePhoto(new StreamPart(stream, filename, contentType));
                // The response is a JSON string literal and is decoded to the plain string.
                return JsonConvert.DeserializeObject<string>(result);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Uses the anonymous client since the user is not signed in; the one input is sent as
        /// EmailOrPhoneNumber, and the JSON string reply is decoded before it is returned.
        /// </summary>
        public async Task<string> SmsForgotPassword(string emailOrPhoneNumber)
        {
            try
            {
                var result = await GetService<IAccountApi>().SmsForgotPassword(new ForgotPasswordBindingModel()
                {
                    EmailOrPhoneNumber = emailOrPhoneNumber
                });

                return JsonConvert.DeserializeObject<string>(result);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Anonymous call; on success nothing is returned and errors map through
        /// HandleApiExceptionAsync.
        /// </summary>
        public async Task SmsResetPassword(ResetPasswordBindingModel model)
        {
            try
            {
                await GetService<IAccountApi>().SmsResetPassword(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Anonymous call whose JSON string reply is decoded before it is returned.
        /// </summary>
        public async Task<string> SmsResendForgotPasswordCode(SmsResendForgotPasswordCodeBindingModel model)
        {
            try
            {
                var result = await GetService<IAccountApi>().SmsResendForgotPasswordCode(model);

                return JsonConvert.DeserializeObject<string>(result);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Authorized call keyed by requestId; the JSON string reply is decoded before it is
        /// returned.
        /// </summary>
        public async Task<string> ResendPhoneNumberConfirmation(string requestId)
        {
            try
            {
                var result = await GetServiceAuthorized<IAccountApi>().ResendPhoneNumberConfirmation(requestId);

                return JsonConvert.DeserializeObject<string>(result);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Confirms the number and then renews the tokens, so IsPhoneNumberConfirmed is refreshed
        /// from the new token response.
        /// </summary>
        public async Task ConfirmPhoneNumber(ConfirmPhoneNumberBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IAccountApi>().ConfirmPhoneNumber(model);
                // RefreshToken throws a plain Exception when no refresh token is stored, and it
                // rethrows non-400 ApiExceptions, which the catch below then maps; its 400
                // ClientException passes straight through.
                await RefreshToken();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task ChangePassword(ChangePasswordBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IAccountApi>().ChangePassword(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Starts a phone number change and returns the decoded JSON string from the reply;
        /// ChangePhoneNumber below completes it with the same binding model type.
        /// </summary>
        public async Task<string> ChangePhoneNumberRequest(ChangePhoneNumberBindingModel model)
        {
            try
            {
                var result = await GetServiceAuthorized<IAccountApi>().ChangePhoneNumberRequest(model);

                return JsonConvert.DeserializeObject<string>(result);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task ChangePhoneNumber(ChangePhoneNumberBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IAccountApi>().ChangePhoneNumber(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Anonymous call that returns the server's view model directly.
        /// </summary>
        public async Task<VerifyRequestViewModel> VerifyRequest(VerifyRequestBindingModel model)
        {
            try
            {
                return await GetService<IAccountApi>().VerifyRequest(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task VerifyCheck(VerifyCheckBindingModel model)
        {
            try
            {
                await GetService<IAccountApi>().VerifyCheck(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Starts client registration on the server chosen by an optional phone number prefix. On
        /// success it saves that environment and returns a model holding the stripped number and
        /// the confirmation request id, for VerifyCode and ClientRegistrationEnd.
        /// </summary>
        public async Task<ClientRegistrationBindingModel> CheckAndInitiateRegistration(string countryCode, string phoneNumber)
        {
            var environmentAndValue = ExtractEnvironmentAndValue(phoneNumber);
            // An explicit URL is passed because Environment is only saved after a successful
            // reply.
            var registrationResponse = await GetService<IAccountApi>(GetServiceUrl(environmentAndValue.Environment)).ClientRegistrationBegin(
                new ClientRegistrationBindingModel()
                {
                    CountryCode = countryCode,
                    PhoneNumber = environmentAndValue.Value
                });
            // The raw response is checked by hand with the same status mapping as
            // HandleApiExceptionAsync.
            if (!registrationResponse.IsSuccessStatusCode)
            {
                if (registrationResponse.StatusCode == HttpStatusCode.Forbidden || registrationResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new UnauthorizedAccessException();
                }

                if (registrationResponse.StatusCode == HttpStatusCode.BadRequest)
                {
                    var reasonPhrase = registrationResponse.ReasonPhrase;
                    // The 400 body is decoded as a JSON string and sent along with the reason
                    // phrase.
                    var content = await GetContentAs<string>(registrationResponse);
                    throw new ClientException(reasonPhrase, content);
                }

                if (registrationResponse.StatusCode == HttpStatusCode.PaymentRequired)
                {
                    // Uses the BusinessException.FromApiExceptionAsync overload that takes the
                    // response object.
                    throw await BusinessException.FromApiExceptionAsync(registrationResponse);
                }

                // Any other failing status becomes a plain Exception with the body text.
                throw new Exception(await registrationResponse.Content.ReadAsStringAsync().ConfigureAwait(false));
            }

            // Saved only after success, so a failed attempt leaves the previous environment. A
            // null environment also sets UseTelephoneKeyboard through the property setter.
            Environment = environmentAndValue.Environment;

            var cid = string.Empty;

            // Only a 200 reply is read for the id; other success codes such as 204 leave it as an
            // empty string.
            if (registrationResponse.StatusCode == HttpStatusCode.OK)
            {
                cid = await GetContentAs<string>(registrationResponse);
            }

            // The stripped number is returned, so a later VerifyCode sends the number without its
            // prefix.
            return new ClientRegistrationBindingModel()
            {
                CountryCode = countryCode,
                PhoneNumber = environmentAndValue.Value,
                ConfirmationRequestId = cid
            };
        }

        /// <summary>
        /// Uses the default URL from Environment, so it relies on CheckAndInitiateRegistration
        /// having run first. The using declaration disposes the response on every path out of the
        /// method.
        /// </summary>
        public async Task<ClientRegistrationBindingModel> VerifyCode(ClientRegistrationBindingModel model)
        {
            using var registrationResponse = await GetService<IAccountApi>().ClientRegistrationConfirm(model);

            if (registrationResponse.IsSuccessStatusCode)
            {
                // Success returns the caller's own model instance unchanged.
                return model;
            }
            // Reason phrase plus JSON-decoded body, as in CheckAndInitiateRegistration.
            if (registrationResponse.StatusCode == HttpStatusCode.BadRequest)
            {
                var reasonPhrase = registrationResponse.ReasonPhrase;
                var content = await GetContentAs<string>(registrationResponse);
                throw new ClientException(reasonPhrase, content);
            }
            // Unlike CheckAndInitiateRegistration, the 402 BusinessException is built directly
            // from the reason phrase and decoded body.
            if (registrationResponse.StatusCode == HttpStatusCode.PaymentRequired)
            {
                var reasonPhrase = registrationResponse.ReasonPhrase;
                var content = await GetContentAs<string>(registrationResponse);
                throw new BusinessException(reasonPhrase, content);
            }

            // Every other failing status, including 401 and 403, becomes a plain Exception with
            // the body text.
            throw new Exception(await registrationResponse.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Anonymous final registration step; it goes to the server saved by
        /// CheckAndInitiateRegistration.
        /// </summary>
        public async Task ClientRegistrationEnd(ClientRegistrationBindingModel model)
        {
            try
            {
                await GetService<IAccountApi>().ClientRegistrationEnd(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// The card and wallet methods below all use the authorized IStripePayment client and map
        /// errors through HandleApiExceptionAsync, except UpdateDefaultCard.
        /// </summary>
        public async Task<string> GetPublishableApiKey()
        {
            try
            {
                return await GetServiceAuthorized<IStripePayment>().GetPublishableApiKey();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<CardViewModel>> GetCards()
        {
            try
            {
                return await GetServiceAuthorized<IStripePayment>().GetCards();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<CardViewModel> GetCard(string cardId)
        {
            try
            {
                return await GetServiceAuthorized<IStripePayment>().GetCard(cardId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<PaymentMethodViewModel>> GetPaymentMethods()
        {
            try
            {
                return await GetServiceAuthorized<IStripePayment>().GetPaymentMethods();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// The token id is wrapped into the binding model's CardToken; the server's card view model
        /// is returned.
        /// </summary>
        public async Task<CardViewModel> AddCard(string stripeTokenId)
        {
            try
            {
                return await GetServiceAuthorized<IStripePayment>().AddCard(new StripeAddCardBindingModel()
                {
                    CardToken = stripeTokenId
                });
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task DeleteCard(string cardId)
        {
            try
            {
                await GetServiceAuthorized<IStripePayment>().DeleteCard(cardId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Has its own error mapping instead of HandleApiExceptionAsync.
        /// </summary>
        public async Task UpdateDefaultCard(string cardId)
        {
            try
            {
                await GetServiceAuthorized<IStripePayment>().UpdateDefaultCard(new StripeUpdateDefaultCardBindingModel()
                {
                    cardId = cardId
                });
            }
            catch (ApiException exception)
            {
                // A 400 becomes a ClientException with the reason phrase and the body decoded as a
                // JSON string.
                if (exception.StatusCode == HttpStatusCode.BadRequest)
                {
                    var reasonPhrase = exception.ReasonPhrase;
                    var content = await exception.GetContentAsAsync<string>();
                    throw new ClientException(reasonPhrase, content);
                }

                if (exception.StatusCode == HttpStatusCode.PaymentRequired)
                {
                    var reasonPhrase = exception.ReasonPhrase;
                    var content = await exception.GetContentAsAsync<string>();
                    throw new BusinessException(reasonPhrase, content);
                }

                // Statuses other than 400 and 402, including 401 and 403, end here as a plain
                // Exception rather than UnauthorizedAccessException.
                throw new Exception(exception.Content, exception);
            }
        }

        /// <summary>
        /// The authorization code is passed to the SetPayPalRefreshToken endpoint, and the returned
        /// info model is handed back as is.
        /// </summary>
        public async Task<PayPalInfoViewModel> SetPayPalToken(string authorizationCode)
        {
            try
            {
                return await GetServiceAuthorized<IStripePayment>().SetPayPalRefreshToken(authorizationCode);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<string> GetPayPalUserInfo()
        {
            try
            {
                return await GetServiceAuthorized<IStripePayment>().GetPayPalUserInfo();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task ClearPayPalRefreshToken()
        {
            try
            {
                await GetServiceAuthorized<IStripePayment>().ClearPayPalRefreshToken();

            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Stored under the "UserId" key; in this class only Login writes it, and Logout leaves it
        /// as it is.
        /// </summary>
        public string UserId
        {
            get => _settingsService.GetValueOrDefault("UserId", string.Empty);
            private set => _settingsService.AddOrUpdateValue("UserId", value);
        }

        /// <summary>
        /// Bearer value read by GetServiceAuthorized on every request; empty means signed out.
        /// </summary>
        public string UserAccessToken
        {
            get => _settingsService.GetValueOrDefault("UserAccessToken", string.Empty);
            private set => _settingsService.AddOrUpdateValue("UserAccessToken", value);
        }

        /// <summary>
        /// Written by Login and RefreshToken and cleared by Logout; RefreshToken requires it to be
        /// non-empty.
        /// </summary>
        public string UserRefreshToken
        {
            get => _settingsService.GetValueOrDefault("UserRefreshToken", string.Empty);
            private set => _settingsService.AddOrUpdateValue("UserRefreshToken", value);
        }

        /// <summary>
        /// Selects the server for calls made without an explicit URL.
        /// </summary>
        public string Environment
        {
            // Reads the settings service's own Environment property, while the setter writes the
            // "Environment" key.
            get => _settingsService.Environment;
            private set
            {
                _settingsService.AddOrUpdateValue("Environment", value);

                // A null or empty environment also sets UseTelephoneKeyboard to true; a non-empty
                // one leaves that flag unchanged.
                if (string.IsNullOrEmpty(value))
                {
                    _settingsService.AddOrUpdateValue("UseTelephoneKeyboard", true);
                }
            }
        }

        /// <summary>
        /// A format string whose {0} receives "-" plus the environment name. A stored value without
        /// {0} is returned unchanged by string.Format, so every non-local environment would then
        /// use the same URL.
        /// </summary>
        public string ServerUrl
        {
            get => _settingsService.GetValueOrDefault("ServerUrl", "https://booking-api{0}.example/");
            set => _settingsService.AddOrUpdateValue("ServerUrl", value);
        }

        /// <summary>
        /// Used only for EnvLocal and returned without any formatting.
        /// </summary>
        public string LocalEnvironmentUrl
        {
            get => _settingsService.GetValueOrDefault("LocalEnvironmentUrl", "http://192.168.1.19:5000/");
            set => _settingsService.AddOrUpdateValue("LocalEnvironmentUrl", value);
        }

        /// <summary>
        /// The URL that calls without an explicit URL use right now.
        /// </summary>
        public string EnvironmentUrl => GetServiceUrl(Environment);
        /// <summary>
        /// Checks only that a token is stored, not whether it has expired; LogExternal and
        /// RegisterDeviceToken skip their requests when this is false.
        /// </summary>
        public bool IsAuthorized => !string.IsNullOrEmpty(UserAccessToken);

        /// <summary>
        /// Set from the token response by Login and RefreshToken through GetAsBoolSafe, and reset
        /// by Logout.
        /// </summary>
        public bool IsPhoneNumberConfirmed {
            get => _settingsService.GetValueOrDefault("IsPhoneNumberConfirmed", false);
            private set => _settingsService.AddOrUpdateValue("IsPhoneNumberConfirmed", value);
        }
        /// <summary>
        /// Taken from the token response at Login only.
        /// </summary>
        public bool ChangeDriverPassword {
            get => _settingsService.GetValueOrDefault("ChangeDriverPassword", false);
            private set => _settingsService.AddOrUpdateValue("ChangeDriverPassword", value);
        }

        /// <summary>
        /// Signs in with the password grant on the server chosen by an optional username prefix,
        /// then stores the environment, user id, tokens and flags.
        /// </summary>
        public async Task Login(string username, string password)
        {
            try
            {
                var environmentAndValue = ExtractEnvironmentAndValue(username);
                var url = GetServiceUrl(environmentAndValue.Environment);
                // The username is sent without its prefix; "test:alice" is sent as "alice" to the
                // test server.
                var response = await GetService<ITokenApi>(url).Token(new Dictionary<string, object>
                {
                    ["grant_type"] = "password",
                    ["username"] = environmentAndValue.Value,
                    ["password"] = password
                });
                // All session values are written only after the token call succeeds, so a failed
                // login leaves the earlier session intact.
                Environment = environmentAndValue.Environment;
                UserId = response.UserId;
                ChangeDriverPassword = response.ChangePassword;
                UserAccessToken = response.AccessToken;
                UserRefreshToken = response.RefreshToken;
                IsPhoneNumberConfirmed = GetAsBoolSafe(response.PhoneNumberConfirmed);
            }
            catch (ApiException exception)
            {
                // A 400 body is decoded as a TokenErrorResponse.
                if (exception.StatusCode == HttpStatusCode.BadRequest)
                {
                    var errorContent = await exception.GetContentAsAsync<TokenErrorResponse>();

                    // "invalid_grant" means bad credentials and becomes a BusinessException; any
                    // other 400 error becomes a ClientException.
                    if (errorContent.Error == "invalid_grant")
                    {
                        throw new BusinessException("Invalid Credentials", errorContent.ErrorDescription, exception);
                    }

                    throw new ClientException(errorContent.Error, errorContent.ErrorDescription, exception);
                }
                else
                {
                    // Other statuses, including 401, are rethrown as the original ApiException
                    // without passing through HandleApiExceptionAsync.
                    throw;
                }
            }
        }

        /// <summary>
        /// Exchanges the stored refresh token for new tokens on the server of the current
        /// Environment.
        /// </summary>
        public async Task RefreshToken()
        {
            // Precondition: a refresh token must be stored, so this works only after Login.
            if (string.IsNullOrEmpty(UserRefreshToken))
            {
                throw new Exception("No refresh token found.");
            }

            try
            {
                var response = await GetService<ITokenApi>().RefreshToken(new Dictionary<string, object>
                {
                    {"grant_type", "refresh_token"},
                    {"refresh_token", UserRefreshToken}
                });

                // Both tokens are replaced, along with the phone flag; UserId and
                // ChangeDriverPassword keep their values.
                UserAccessToken = response.AccessToken;
                UserRefreshToken = response.RefreshToken;
                IsPhoneNumberConfirmed = GetAsBoolSafe(response.PhoneNumberConfirmed);
            }
            catch (ApiException exception)
            {
                if (exception.StatusCode == HttpStatusCode.BadRequest)
                {
                    var errorContent = await exception.GetContentAsAsync<TokenErrorResponse>();
                    throw new ClientException(errorContent.Error, errorContent.ErrorDescription, exception);
                }
                else
                {
                    // Non-400 failures keep their ApiException form, so callers such as
                    // ConfirmPhoneNumber can map them.
                    throw;
                }
            }
        }

        /// <summary>
        /// Clears the session; the empty environment also sets UseTelephoneKeyboard through the
        /// Environment setter.
        /// </summary>
        public void Logout()
        {
            Environment = string.Empty;
            UserAccessToken = string.Empty;
            UserRefreshToken = string.Empty;
            IsPhoneNumberConfirmed = false;
            // Empties the profile cache so the next GetUserProfile call fetches from the server.
            _settingsService.AddOrUpdateValue("userProfile", string.Empty);
        }

        /// <summary>
        /// bool.TryParse ignores case and surrounding whitespace, so "True" and " false " parse,
        /// while "1", "yes", null or an empty string give defaultValue.
        /// </summary>
        static bool GetAsBoolSafe(string boolValue, bool defaultValue = false)
        {
            if (string.IsNullOrEmpty(boolValue)) return defaultValue;
            return bool.TryParse(boolValue, out var result) ? result : defaultValue;
        }

        #region IClientService
        /// <summary>
        /// The client methods use either SafeExecute or the same try/catch form; both map
        /// ApiException through HandleApiExceptionAsync.
        /// </summary>
        public Task<List<CarServiceFamilyViewModel>> GetCarServiceFamilies()
        {
            return SafeExecute(() =>
                GetServiceAuthorized<IClientApi>().GetCarServiceFamilies());
        }

        public Task<ClientStatusViewModel> GetClientStatus()
        {
            return SafeExecute(() =>
                GetServiceAuthorized<IClientApi>().GetClientStatus());
        }

        /// <summary>
        /// userId is passed to the endpoint as given, null included.
        /// </summary>
        public Task<TorrizoDriverBookingStatusViewModel> GetTorrizoBookingStatus(long bookingId, string userId = null)
        {
            return SafeExecute(() =>
                GetServiceAuthorized<IClientApi>().GetTorrizoBookingStatus(bookingId, userId));
        }

        /// <summary>
        /// Client rating by booking id, with isPaid defaulting to true. The overload taking
        /// TorrizoRatingModel is the driver one and posts to IDriverApi.
        /// </summary>
        public Task RateTorrizoBooking(long bookingId, int rating, bool isPaid = true)
        {
            return SafeExecute(() =>
                GetServiceAuthorized<IClientApi>().RateTorrizoBooking(new TorrizoBookingRatingBindingModel()
                {
                    BookingId = bookingId,
                    Rating = rating,
                    IsPaid = isPaid
                }));
        }

        /// <summary>
        /// A null category is sent as 0.
        /// </summary>
        public async Task<List<TorrizoDriverInfoViewModel>> FindNearestTorrizoDriverPositions(LatLng position, long? torrizoCategoryId = null)
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().FindNearestTorrizoDriverPositions(new FindNearestTorrizoDriverPositionsBindingModel()
                {
                    Position = position,
                    TorrizoCategoryId = torrizoCategoryId ?? 0
                });
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<TorrizoDriverBookingRequestForClientViewModel> AddTorrizoDriverBookingRequest(TorrizoDriverBookingRequestForClientBindingModel model)
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().AddTorrizoDriverBookingRequest(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<CancellationFeeViewModel> GetCancellationFees(long transferBookingRequestId)
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().GetCancellationFees(transferBookingRequestId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task CancelTransferBookingRequest(long bookingId)
        {
            try
            {
                await GetServiceAuthorized<IClientApi>().CancelTransferBookingRequest(bookingId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<UpcomingBookingRequestViewModel> UpdateBookingPaymentMethod(UpdateBookingRequestPaymentMethod model)
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().UpdateBookingPaymentMethod(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task AcceptTorrizoCategoryPromotion(long bookingId)
        {
            try
            {
                await GetServiceAuthorized<IClientApi>().AcceptTorrizoCategoryPromotion(bookingId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Explicit implementation, because IClientService and IDriverService both declare
        /// CancelTorrizoBooking and UpdateLastKnownLocation. This client version calls IClientApi
        /// and is reachable only through an IClientService reference.
        /// </summary>
        async Task IClientService.CancelTorrizoBooking(long bookingId)
        {
            try
            {
                await GetServiceAuthorized<IClientApi>().CancelTorrizoBooking(bookingId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<decimal?> GetCancelTorrizoBookingFee(long bookingId)
        {
            try
            {
                // Only the Fee field of the reply is returned.
                return (await GetServiceAuthorized<IClientApi>().GetCancelTorrizoBookingFee(bookingId)).Fee;
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task CancelTorrizoBookingRequest(long bookingRequestId)
        {
            try
            {
                await GetServiceAuthorized<IClientApi>().CancelTorrizoBookingRequest(bookingRequestId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<TorrizoLocationViewModel>> GetLastDropoffLocations()
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().GetLastDropoffLocations();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Paging by offset: the third page of ten is skipCount 20 and takeCount 10.
        /// </summary>
        public async Task<List<UpcomingBookingRequestViewModel>> GetUpcomingBookingRequests(int skipCount = 0, int takeCount = 10)
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().GetUpcomingBookingRequests(skipCount, takeCount);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<TorrizoBookingViewModel>> GetTorrizoBookingHistory(int skipCount = 0, int takeCount = 10)
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().GetTorrizoBookingHistory(skipCount, takeCount);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<TorrizoBookingViewModel>> GetTorrizoBookingRecentHistory(int skipCount = 0, int takeCount = 10)
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().GetTorrizoBookingRecentHistory(skipCount, takeCount);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<FavoriteAddressViewModel> CreateFavoriteAddress(FavoriteAddressBindingModel model)
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().CreateFavoriteAddress(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task UpdateFavoriteAddress(FavoriteAddressViewModel model)
        {
            try
            {
                await GetServiceAuthorized<IClientApi>().UpdateFavoriteAddress(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task RemoveFavoriteAddress(long id)
        {
            try
            {
                await GetServiceAuthorized<IClientApi>().RemoveFavoriteAddress(id);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<FavoriteAddressViewModel>> GetFavoriteAddresses()
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().GetFavoriteAddresses();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<ClientPromoCodeViewModel> GetClientPromoCode()
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().GetClientPromoCode();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<bool> IsValidPromoCode(string code)
        {
            try
            {
                return await GetServiceAuthorized<IClientApi>().IsValidPromoCode(code);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task RedeemPromoCode(string code)
        {
            try
            {
                await GetServiceAuthorized<IClientApi>().RedeemPromoCode(code);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task RetryPayment(RetryPaymentBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IClientApi>().RetryPayment(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Client version of UpdateLastKnownLocation posting to IClientApi; the IDriverService
        /// version posts to IDriverApi.
        /// </summary>
        Task IClientService.UpdateLastKnownLocation(UpdateLastKnownLocationBindingModel model)
        {
            return SafeExecute(async () =>
            {
                await GetServiceAuthorized<IClientApi>().UpdateLastKnownLocation(model);
            });
        }

        public Task<BookingRequestStatusViewModel> GetTorrizoBookingRequestStatus(long bookingRequestId)
        {
            return SafeExecute(async () =>
                await GetServiceAuthorized<IClientApi>().GetTorrizoBookingRequestStatus(bookingRequestId));
        }

        public Task UpdateDroffLocationByBookingId(UpdateDroffLocationByBookingIdBindingModel model)
        {
            return SafeExecute(async () =>
            {
                await GetServiceAuthorized<IClientApi>().UpdateDroffLocationByBookingId(model);
            });
        }

        public Task UpdateBookingRequestNotes(UpdateBookingRequestNotesModel model)
        {
            return SafeExecute(async () =>
            {
                await GetServiceAuthorized<IClientApi>().UpdateBookingRequestNotes(model);
            });
        }

        public Task<List<WellKnownLocationViewModel>> GetWellKnownLocations(LatLng position)
        {
            return SafeExecute(async () => await GetServiceAuthorized<IClientApi>().GetWellKnownLocations(position));
        }

        /// <summary>
        /// Returns nothing; a non-success reply surfaces as the mapped exception.
        /// </summary>
        public Task AddBoatBookingRequest(BoatBookingRequestBindingModel model)
        {
            return SafeExecute(async () =>
            {
                await GetServiceAuthorized<IClientApi>().AddBoatBookingRequest(model);
            });
        }

        #endregion IClientService

        #region IDriverService
        /// <summary>
        /// The driver methods use the authorized IDriverApi client and map errors through
        /// HandleApiExceptionAsync.
        /// </summary>
        public async Task<string> GetDriverAppVersion()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetDriverAppVersion();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<int> BeginShift(int torrizoTaskId)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().BeginShift(torrizoTaskId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<EndShiftResponse> EndShift(long torrizoTaskId)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().EndShift(torrizoTaskId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<CarInspectionViewModel> UpdateInspection(CarInspectionBindingModel model)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().UpdateInspection(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Uploads a local file as one inspection image tagged with imageTag and returns the
        /// updated inspection.
        /// </summary>
        public async Task<CarInspectionViewModel> UploadInspectionImage(long carInspectionId, string imageTag, FileInfo fileInfo, string contentType = "image/jpeg")
        {
            try
            {
                // The await sits inside the using block, so the file stays open until the upload
                // finishes and is closed even when it fails. A missing file makes OpenRead throw
                // an IO exception, which is not mapped.
                using (var filestream = fileInfo.OpenRead())
                {
                    // The part takes the file's name, while the content type comes from the
                    // parameter whatever the extension is, image/jpeg by default.
                    return await GetServiceAuthorized<IDriverApi>().UploadInspectionImage(new StreamPart(filestream, fileInfo.Name, contentType), carInspectionId, imageTag);
                }
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<TimeSpan?> GetHoursOnline(long taskId)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetHoursOnline(taskId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<TorrizoDriverTaskViewModel>> GetAvailableShiftCars()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetAvailableShiftCars();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task UpdateAvailability(UpdateAvailabilityBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().UpdateAvailability(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// The reply is a JSON string literal and is decoded to the plain string.
        /// </summary>
        public async Task<string> AcceptBookingRequest(AcceptBooking booking)
        {
            try
            {
                var response = await GetServiceAuthorized<IDriverApi>().AcceptBookingRequest(booking);
                return JsonConvert.DeserializeObject<string>(response);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task DeclineBookingRequest(long assignedBookingRequestId)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().DeclineBookingRequest(assignedBookingRequestId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<ClientBookingViewModel> GetAcceptedTorrizoDriverBooking(long assignedBookingRequestId)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetAcceptedTorrizoDriverBooking(assignedBookingRequestId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Explicit IDriverService implementation; it is reached only through an IDriverService
        /// reference.
        /// </summary>
        async Task IDriverService.UpdateLastKnownLocation(UpdateLastKnownLocationBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().UpdateLastKnownLocation(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<ClientBookingViewModel> ClientPickup(PickupBindingModel model)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().ClientPickup(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<TorrizoDriverBookingSummaryViewModel> ClientDropoff(ClientDropoffBindingModel model)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().ClientDropoff(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Driver cancellation takes a CancellationBindingModel, unlike the client version, which
        /// takes only a booking id.
        /// </summary>
        async Task IDriverService.CancelTorrizoBooking(CancellationBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().CancelTorrizoBooking(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task CancelTorrizoBookingClientNoShow(CancellationBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().CancelTorrizoBookingClientNoShow(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task InformClientArriving(ArrivingRideBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().InformClientArriving(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task InformClientArrived(ArrivedBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().InformClientArrived(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<ClientBookingViewModel>> GetPendingTorrizoDriverBooking()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetPendingTorrizoDriverBooking();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task UpdateTorrizoBookingTracking(UpdateTorrizoBookingTrackingBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().UpdateTorrizoBookingTracking(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task UploadRideData(UpdateRideDataBindingModel model)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().UploadRideData(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<IssuesViewModel>> GetAvailableJobIssues()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetAvailableJobIssues();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task ReportJobIssue(ReportIssueViewModel issue)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().ReportJobIssue(issue);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task RateTorrizoBooking(TorrizoRatingModel rating)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().RateTorrizoBooking(rating);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<ClientBookingViewModel>> GetUpcomingTorrizoDriverBooking()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetUpcomingTorrizoDriverBooking();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Offset paging as in the client history methods, but with no default values.
        /// </summary>
        public async Task<List<HistoryViewModel>> GetJobsHistory(int skipCount, int takeCount)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetJobsHistory(skipCount, takeCount);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<HistoryViewModel> GetJobHistotyDetails(string uid)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetJobHistotyDetails(uid);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task StartBookLaterRide(StartBookLaterRideBindingModel booking)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().StartBookLaterRide(booking);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<PricingDataViewModel> GetPricingData(LatLng currentPosition)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetPricingData(currentPosition);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// The range is passed straight to the Refit call.
        /// </summary>
        public async Task<List<JobHistoryViewModel>> GetJobsSchedule(DateTime fromDateUtc, DateTime toDateUtc)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetJobsSchedule(fromDateUtc, toDateUtc);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<StatisticsViewModel> GetStatistics(string weekId)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetStatistics(weekId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<StatisticsViewModel> GetTodayStatistics()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetTodayStatistics();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<ClientDataViewModel> GetClientData(long torrizoBookingId)
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetClientData(torrizoBookingId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task UpdateClientData(ClientDataViewModel clientData)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().UpdateClientData(clientData);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Wraps the booking id and positions into one binding model; the list is sent as given.
        /// </summary>
        public async Task UploadTripData(long bookingId, List<TripPosition> positions)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().UploadTripData(new UploadTripDataBindingModel()
                {
                    BookingId = bookingId,
                    Positions = positions
                });
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<DriverLocation>> GetDriverStatus()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetDriverStatus();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<UndecidedBookingViewModel>> GetUndecidedUpcomingTorrizoDriverBookingRequest()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetUndecidedUpcomingTorrizoDriverBookingRequest();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task UpdateAssignBookLaterRides(bool assignBookLaterRides)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().UpdateAssignBookLaterRides(assignBookLaterRides);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<bool> GetAssignBookLaterRides()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetAssignBookLaterRides();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<DriverSettings> GetTorrizoDriverSettigs()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetTorrizoDriverSettigs();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<int?> GetMatchingRadius()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetMatchingRadius();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task SetMatchingRadius(int radius)
        {
            try
            {
                await GetServiceAuthorized<IDriverApi>().SetMatchingRadius(radius);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<int?> GetMaximumAllowedMatchingRadius()
        {
            try
            {
                return await GetServiceAuthorized<IDriverApi>().GetMaximumAllowedMatchingRadius();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }
        #endregion IDriverService

        #region IHelperService
        /// <summary>
        /// Returns without a request when no token is stored, so messages logged before sign-in are
        /// dropped.
        /// </summary>
        public async Task LogExternal(string message)
        {
            try
            {
                if (!IsAuthorized) return;

                await GetServiceAuthorized<IHelperApi>().LogExternal(new LogExternalBindingModel { Message = message });
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<byte[]> GetStaticMapForRideFromBookingId(long bookingId, int width, int height)
        {
            try
            {
                // This variant always passes true for the fourth argument.
                var result = await GetServiceAuthorized<IHelperApi>().GetStaticMapForRideFromBookingId(bookingId, width, height, true);
                // The whole image body is read into one byte array.
                return await result.ReadAsByteArrayAsync();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<byte[]> GetStaticMapForRide(long transferBookingRequestId, int width, int height, bool isCompleted)
        {
            try
            {
                var result = await GetServiceAuthorized<IHelperApi>().GetStaticMapForRide(transferBookingRequestId, width, height, isCompleted);
                return await result.ReadAsByteArrayAsync();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<byte[]> GetStaticMapForRideFromBookingRequestId(long bookingRequestId, int width, int height, bool isCompleted)
        {
            try
            {
                var result = await GetServiceAuthorized<IHelperApi>().GetStaticMapForRideFromBookingRequestId(bookingRequestId, width, height, isCompleted);
                return await result.ReadAsByteArrayAsync();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        [Obsolete]
        public Task<List<CarViewModelForTransfer>> GetAvailableServices(DateTime bookDateTime, TorrizoLocationViewModel pickupLocation, TorrizoLocationViewModel dropoffLocation)
        {
            // Uses the anonymous client and sends FleetLocationId 0. The date and time are split
            // in invariant culture as yyyy-MM-dd and 24-hour HH:mm, so 9:05 PM is sent as "21:05"
            // and seconds are dropped. No time zone conversion is applied.
            return SafeExecute(() =>
                GetService<IWebApi>().GetTransferServiceAvailableCars(new GetTransferServiceAvailableCarsBindingModel()
                {
                    FleetLocationId = 0,
                    PickupDateTime = new TorrizoDateTimeViewModel()
                    {
                        Date = bookDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        Time = bookDateTime.ToString("HH:mm", CultureInfo.InvariantCulture),
                    },
                    PickupLocation = pickupLocation,
                    DropoffLocation = dropoffLocation
                }));
        }

        /// <summary>
        /// Same request as GetAvailableServices, plus IsBookLater; it returns the V2 wrapper model
        /// instead of a plain list.
        /// </summary>
        public Task<GetTransferServiceAvailableCarsViewModel> GetAvailableServicesV2(DateTime bookDateTime, TorrizoLocationViewModel pickupLocation, TorrizoLocationViewModel dropoffLocation, bool isBookLater)
        {
            return SafeExecute(() =>
                GetService<IWebApi>().GetTransferServiceAvailableCarsV2(new GetTransferServiceAvailableCarsBindingModel()
                {
                    FleetLocationId = 0,
                    PickupDateTime = new TorrizoDateTimeViewModel()
                    {
                        Date = bookDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        Time = bookDateTime.ToString("HH:mm", CultureInfo.InvariantCulture),
                    },
                    PickupLocation = pickupLocation,
                    DropoffLocation = dropoffLocation,
                    IsBookLater = isBookLater
                }));
        }

        /// <summary>
        /// Anonymous call, usable before sign-in.
        /// </summary>
        public Task<AppConfigurationModelUnAuthorized> GetAppConfigurationUnAuthorized()
        {
            return SafeExecute(() => GetService<IWebApi>().GetAppConfigurationUnAuthorized());
        }

        /// <summary>
        /// Same kind of configuration request sent with the access token, returning the authorized
        /// model.
        /// </summary>
        public Task<AppConfigurationModelAuthorized> GetAppConfigurationAuthorized()
        {
            return SafeExecute(() => GetServiceAuthorized<IWebApi>().GetAppConfigurationAuthorized());
        }
        #endregion IHelperService

        #region IMessagingService
        /// <summary>
        /// The messaging calls use the authorized IMessagingApi client.
        /// </summary>
        public Task<List<MessagingLogEntryViewModel>> GetMessagingLogFromBookingId(long bookingId)
        {
            return SafeExecute(async () =>
                await GetServiceAuthorized<IMessagingApi>().GetMessagingLogFromBookingId(bookingId));

        }

        public Task SendTextMessageAsClient(long bookingId, string message)
        {
            return SafeExecute(async () =>
            {
                await GetServiceAuthorized<IMessagingApi>().SendTextMessageAsClient(new SendTextMessageBindingModel() { BookingId = bookingId, Message = message });
            });
        }

        public Task SendTextMessageAsDriver(long bookingId, string message)
        {
            return SafeExecute(async () =>
            {
                await GetServiceAuthorized<IMessagingApi>().SendTextMessageAsDriver(new SendTextMessageBindingModel() { BookingId = bookingId, Message = message });
            });
        }

        /// <summary>
        /// Skips the request when no token is stored. A 400 is decoded as a TokenErrorResponse into
        /// a ClientException; other failures are rethrown as the original ApiException.
        /// </summary>
        public async Task RegisterDeviceToken(RegisterDeviceTokenBindingModel model)
        {
            try
            {
                if (!IsAuthorized) { return; }
                await GetServiceAuthorized<IMessagingApi>().RegisterDeviceToken(model);
            }
            catch (ApiException exception)
            {
                if (exception.StatusCode == HttpStatusCode.BadRequest)
                {
                    var errorContent = await exception.GetContentAsAsync<TokenErrorResponse>();
                    throw new ClientException(errorContent.Error, errorContent.ErrorDescription, exception);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The three filters are passed straight to the endpoint.
        /// </summary>
        public async Task<List<PendingNotificationViewModel>> GetPendingNotification(AppType appType, string deviceTypeId, DateTime afterUtc)
        {
            try
            {
                return await GetServiceAuthorized<IMessagingApi>().GetPendingNotification(appType, deviceTypeId, afterUtc);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }
        #endregion IMessagingService

        #region IOfferService
        /// <summary>
        /// The offer calls use the authorized IOfferApi client with HandleApiExceptionAsync
        /// mapping.
        /// </summary>
        public async Task<List<OfferViewModel>> GetAllValidOffers(GetAllValidOffersBindingModel model)
        {
            try
            {
                return await GetServiceAuthorized<IOfferApi>().GetAllValidOffers(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<OfferItemViewModel>> GetOfferItemsOfOffer(long offerId)
        {
            try
            {
                return await GetServiceAuthorized<IOfferApi>().GetOfferItemsOfOffer(offerId);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<OfferOrderViewModel>> GetPastOrders()
        {
            try
            {
                return await GetServiceAuthorized<IOfferApi>().GetPastOrders();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<List<OfferOrderViewModel>> GetUpcomingOrders()
        {
            try
            {
                return await GetServiceAuthorized<IOfferApi>().GetUpcomingOrders();
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        public async Task<OfferOrderViewModel> CreateOfferOrderFromClientApp(long offerId, DateTime dateOfOrder, TorrizoLocationViewModel dropoffLocation, string address, List<Tuple<int, int>> offerOrderDetails, PaymentMethodExtended paymentInfo, string stripeCardId, string paymentTransactionId, string notes)
        {
            try
            {
                // Each tuple becomes one order line: Item1 is the item Id and Item2 the Quantity,
                // so (12, 3) is item 12 three times. A null list makes Select throw
                // ArgumentNullException, which is not mapped.
                var model = new OfferOrderBindingModel
                {
                    Address = address,
                    DateOfOrder = dateOfOrder,
                    DropoffLocation = dropoffLocation,
                    OfferId = offerId,
                    OfferOrderDetails = offerOrderDetails.Select(x => new OfferOrderDetailWithId { Id = x.Item1, Quantity = x.Item2 }).ToList(),
                    PaymentInfo = paymentInfo,
                    StripeCardId = stripeCardId,
                    PaymentTransactionId = paymentTransactionId,
                    Notes = notes
                };

                return await GetServiceAuthorized<IOfferApi>().CreateOfferOrderFromClientApp(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Builds the same order model as CreateOfferOrderFromClientApp, minus Notes, and returns
        /// the server's cost for it.
        /// </summary>
        public async Task<decimal> CalculateDeliveryCost(long offerId, DateTime dateOfOrder, TorrizoLocationViewModel dropoffLocation, string address, List<Tuple<int, int>> offerOrderDetails, PaymentMethodExtended paymentInfo, string stripeCardId, string paymentTransactionId)
        {
            try
            {
                var model = new OfferOrderBindingModel
                {
                    Address = address,
                    DateOfOrder = dateOfOrder,
                    DropoffLocation = dropoffLocation,
                    OfferId = offerId,
                    OfferOrderDetails = offerOrderDetails.Select(x => new OfferOrderDetailWithId { Id = x.Item1, Quantity = x.Item2 }).ToList(),
                    PaymentInfo = paymentInfo,
                    StripeCardId = stripeCardId,
                    PaymentTransactionId = paymentTransactionId
                };

                return await GetServiceAuthorized<IOfferApi>().CalculateDeliveryCost(model);
            }
            catch (ApiException exception)
            {
                throw await HandleApiExceptionAsync(exception);
            }
        }
        #endregion IOfferService
    }
}
