using System.Threading.Tasks;

namespace Rensaria.Services.Abstractions
{
    /// <summary>
    /// Sign-in state and token handling.
    /// </summary>
    public interface IAuthenticationService
    {
        string EnvironmentUrl { get; }
        bool IsAuthorized { get; }
        bool IsPhoneNumberConfirmed { get; }

        /// <summary>
        /// Login to service via a user / secret Key
        /// </summary>
        /// <param name="username">username</param>
        /// <param name="password">password</param>
        /// <returns>Task</returns>
        Task Login(string username, string password);

        /// <summary>
        /// Refreshes the current access_token by using the refresh_token
        /// </summary>
        Task RefreshToken();

        /// <summary>
        /// Log off user
        /// </summary>
        void Logout();

        /// <summary>
        /// Whether the driver must change the password.
        /// </summary>
        bool ChangeDriverPassword { get; }
    }
}
