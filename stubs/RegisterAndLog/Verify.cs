// Stand-in for the maker's RegisterAndLog library: input checks (an email address is checked with
// the .NET Framework's mail address parser).
using System;
using System.Net.Mail;

namespace RegisterAndLog
{
    public static class Verify
    {
        /// <summary>
        /// True for a plain address such as "name@host.com"; false for empty text, a display name
        /// form ("Name &lt;a@b.com&gt;") or anything the parser rejects.
        /// </summary>
        public static bool IsEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }
            try
            {
                MailAddress address = new MailAddress(email);
                return string.Equals(address.Address, email, StringComparison.Ordinal);
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
