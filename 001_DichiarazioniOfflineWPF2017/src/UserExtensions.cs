namespace DichiarazioniOfflineWPF2017
{
    using System.Security.Principal;

    using DichiarazioniOfflineWPF2017.Properties;

    public static class UserExtensions
    {
        public static string GetDomain()
        {
            var domainUser = WindowsIdentity.GetCurrent().Name;
            // A name without a backslash makes IndexOf return -1, so Substring throws.
            return domainUser.Substring(0, domainUser.IndexOf(@"\"));
        }

        public static string GetUserName()
        {
            var domainUser = WindowsIdentity.GetCurrent().Name;
            // Without a backslash, IndexOf + 1 is 0 and the whole name comes back.
            return domainUser.Substring(domainUser.IndexOf(@"\") + 1);
        }

        public static string GetUserNameFormattedSC()
        {
            var domainUser = WindowsIdentity.GetCurrent().Name;
            var username = domainUser.Substring(domainUser.IndexOf(@"\") + 1);

            return string.Format("{0}_SC", username);
        }
    }
}
