/*
 * Models a browser cookie and its SameSite setting, with CookieSameSite converting that setting to
 * and from lower-case text names. The names are fixed by the switches here, and None is written as
 * no_restriction.
 */
using System;


namespace Lanrora.BaseClassLibrary.Net
{
    public class CookieSameSite
    {
        public enum Kind
        {
            None,
            Lax,
            Strict,
            Unspecified
        }

        public CookieSameSite(CookieSameSite.Kind kind)
        {
            this.SameSiteKind = kind;
        }

        public CookieSameSite.Kind SameSiteKind { get; set; }

        /// <summary>
        /// Example: Kind.None gives "no_restriction" and Kind.Lax gives "lax"; a Kind value outside
        /// the four members throws NotImplementedException.
        /// </summary>
        public override string ToString()
        {
            string value = null;

            switch (this.SameSiteKind)
            {
                case CookieSameSite.Kind.Unspecified:
                    value = "unspecified";
                    break;
                case CookieSameSite.Kind.None:
                    value = "no_restriction";
                    break;
                case CookieSameSite.Kind.Lax:
                    value = "lax";
                    break;
                case CookieSameSite.Kind.Strict:
                    value = "strict";
                    break;
                default:
                    throw new NotImplementedException();
            }

            return value;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so null, "Lax" or any unknown text yields
        /// Unspecified instead of an error. FromString(ToString()) round-trips the four known
        /// names.
        /// </summary>
        public static CookieSameSite FromString(string kind)
        {
            var cookieSameSite = new CookieSameSite(CookieSameSite.Kind.Unspecified);
            switch (kind)
            {
                case "unspecified":
                    cookieSameSite.SameSiteKind = CookieSameSite.Kind.Unspecified;
                    break;
                case "no_restriction":
                    cookieSameSite.SameSiteKind = CookieSameSite.Kind.None;
                    break;
                case "lax":
                    cookieSameSite.SameSiteKind = CookieSameSite.Kind.Lax;
                    break;
                case "strict":
                    cookieSameSite.SameSiteKind = CookieSameSite.Kind.Strict;
                    break;
            }
            return cookieSameSite;
        }
    }

    /// <summary>
    /// Plain property bag with no validation; SameSite stays null unless a caller sets it.
    /// </summary>
    public class Cookie
    {
        public DateTime Expires { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public bool IsHttpOnly { get; set; }
        public CookieSameSite SameSite { get; set; }
        public bool IsSecure { get; set; }
        public bool IsSession { get; set; }
    }
}
