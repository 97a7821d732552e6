/*
 * Holds a principal name, realm and service name as three mutable strings, each read and written
 * through a matching get and set method.
 */
namespace GraphMail
{
    internal class KerberosPrincipal : CopyableBase
    {
        protected internal string Principal = "";
        protected internal string Realm = "";
        protected internal string ServiceName = "";
        /// <summary>
        /// Chains to the full constructor so all three fields start as empty strings.
        /// </summary>
        public KerberosPrincipal() : this("", "", "") {}

        /// <summary>
        /// Arguments are stored as given with no null check, so a null argument leaves that field
        /// null.
        /// </summary>
        public KerberosPrincipal(string principal, string realm, string serviceName)
        {
            Principal = principal;
            Realm = realm;
            ServiceName = serviceName;
        }
        public string GetPrincipal()
        {
            return Principal;
        }
        public string GetRealm()
        {
            return Realm;
        }
        public string GetServiceName()
        {
            return ServiceName;
        }
        public void SetPrincipal(string value)
        {
            Principal = value;
        }
        public void SetRealm(string value)
        {
            Realm = value;
        }
        public void SetServiceName(string value)
        {
            ServiceName = value;
        }
        public override object Clone()
        {
            // MemberwiseClone gives a shallow copy, but strings are immutable, so a setter called
            // on the clone leaves the original unchanged.
            return MemberwiseClone();
        }
    }
}
