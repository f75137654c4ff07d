/*
 * Holds the old password, the new password and its confirmation.
 */
namespace Rensaria.Services.Internals
{
    public class ChangePasswordBindingModel
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }
    }
}
