/*
 * Wraps an ASP.NET membership provider behind IMembershipService, forwarding password rules,
 * credential checks, account creation and password changes to one provider fixed at construction.
 */
using System.Web.Security;
using System.Web.Configuration;

namespace LocalTweetWebRole.Controllers
{
    public class AccountMembershipService : IMembershipService
    {
        private MembershipProvider _provider;

        public AccountMembershipService()
            : this(null)
        {
        }

        public AccountMembershipService(MembershipProvider provider)
        {
            // A null argument, which the parameterless constructor passes, falls back to the
            // provider configured as Membership.Provider, while callers can inject their own.
            _provider = provider ?? Membership.Provider;
        }

        public int MinPasswordLength
        {
            get
            {
                return _provider.MinRequiredPasswordLength;
            }
        }

        public bool ValidateUser(string userName, string password)
        {
            return _provider.ValidateUser(userName, password);
        }

        public MembershipCreateStatus CreateUser(string userName, string password, string email)
        {
            MembershipCreateStatus status;
            // Accounts are created already approved and without a security question; success or
            // failure is reported only through status, so the returned user object is discarded.
            _provider.CreateUser(userName, password, email, null/* passwordQuestion */, null/* passwordAnswer */, true/* isApproved */, null/* providerUserKey */, out status);
            return status;
        }

        public bool ChangePassword(string userName, string oldPassword, string newPassword)
        {
            // Passing true marks the user as online, refreshing their last-activity time before
            // the password change.
            MembershipUser currentUser = _provider.GetUser(userName, true /* userIsOnline */);
            return currentUser.ChangePassword(oldPassword, newPassword);
        }
    }

    public interface IFormsAuthentication
    {
        void SignIn(string userName, bool createPersistentCookie);
        void SignOut();
    }

    public interface IMembershipService
    {
        int MinPasswordLength { get; }

        bool ValidateUser(string userName, string password);
        MembershipCreateStatus CreateUser(string userName, string password, string email);
        bool ChangePassword(string userName, string oldPassword, string newPassword);
    }
}
