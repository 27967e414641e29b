/*
 * Holds an authentication type, user name and password that are fixed at construction; the
 * two-argument constructor sets the type to AuthenticationTypes.Unknown.
 */
using System;

namespace BestHTTP.Authentication
{
    public sealed class Credentials
    {
        public Credentials(string userName, string password)
            : this(AuthenticationTypes.Unknown, userName, password)
        {}

        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }

        /// <summary>
        /// The private setters mean only the constructors assign these values.
        /// </summary>
        public AuthenticationTypes Type    { get; private set; }
        public string UserName             { get; private set; }
        public string Password             { get; private set; }
    }
}
