// Stand-in for the sign-in service's client: no real authentication; the host signs a user in and out.
using System;
using System.Linq;
using System.Net.Http;

namespace ni.auth.client
{
    public class Permission
    {
        public Permission(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class PermissionsChangedEventArgs : EventArgs
    {
        public PermissionsChangedEventArgs(Permission[] permissions)
        {
            Permissions = permissions;
        }

        public Permission[] Permissions { get; private set; }
    }

    public class NIAuthenticator
    {
        public delegate void PermissionsChangedEventHandler(object sender, PermissionsChangedEventArgs args);

        public enum BackendSecurityStatus
        {
            Secure,
            NotSecure
        }

        private static readonly NIAuthenticator _instance = new NIAuthenticator();
        private Permission[] _permissions = new Permission[0];
        private BackendSecurityStatus _securityStatus = BackendSecurityStatus.Secure;

        private NIAuthenticator()
        {
        }

        public event PermissionsChangedEventHandler PermissionsChanged;

        public static NIAuthenticator Instance
        {
            get { return _instance; }
        }

        public Permission[] Permissions
        {
            get { return _permissions; }
        }

        public BackendSecurityStatus SecurityStatus
        {
            get { return _securityStatus; }
            set
            {
                _securityStatus = value;
                RaisePermissionsChanged();
            }
        }

        public HttpRequestMessage CreateWebRequest(Uri uri)
        {
            return new HttpRequestMessage(HttpMethod.Get, uri);
        }

        public void SignIn(params string[] permissionNames)
        {
            _permissions = permissionNames.Select(name => new Permission(name)).ToArray();
            RaisePermissionsChanged();
        }

        public void SignOut()
        {
            _permissions = new Permission[0];
            RaisePermissionsChanged();
        }

        private void RaisePermissionsChanged()
        {
            if (PermissionsChanged != null)
            {
                PermissionsChanged(this, new PermissionsChangedEventArgs(_permissions));
            }
        }
    }
}
