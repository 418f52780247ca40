/*
 * Holds proxy settings as an observable, validatable model that also serves as IProxyConfig: a
 * custom on/off switch, an address, a port and optional credentials. Validate runs the base checks
 * and then, only when a custom proxy is on, records errors for the address, the port and the
 * credentials through ValidateValue. It returns true when no errors remain. Clone and Copy build a
 * new instance field by field through the setters.
 */
using System;
using System.Threading.Tasks;
using BrariVo.Common.ViewModel;
using BrariVo.Data.Core;
using Newtonsoft.Json;

namespace BrariVo.Common.Model
{
    public class ProxyConfig : ValidatableViewModelBase, ICloneable, IProxyConfig
    {
        //
        // IsCustomEnabled Property
        //
        private const string IsCustomEnabled_Property = "IsCustomEnabled";
        private Boolean _IsCustomEnabled = false;
        public Boolean IsCustomEnabled
        {
            get
            {
                return _IsCustomEnabled;
            }
            set
            {
                if (base.Set(IsCustomEnabled_Property, ref _IsCustomEnabled, value))
                {

                }
            }
        }

        //
        // Username property
        //
        private const string Username_Property = "Username";
        private String _Username;
        public String Username
        {
            get
            {
                return _Username;
            }
            set
            {
                if (base.Set(Username_Property, ref _Username, value))
                {

                }
            }
        }

        //
        // Password property
        //
        private const string Password_Property = "Password";
        private String _Password;
        public String Password
        {
            get
            {
                return _Password;
            }
            set
            {
                if (base.Set(Password_Property, ref _Password, value))
                {

                }
            }
        }

        //
        // Uri property
        //
        private const string Uri_Property = "Uri";
        private String _Uri;
        public String Uri
        {
            get
            {
                return _Uri;
            }
            set
            {
                if (base.Set(Uri_Property, ref _Uri, value))
                {

                }
            }
        }

        //
        // Port property
        //
        private const string Port_Property = "Port";
        private Int32? _Port;
        public Int32? Port
        {
            get
            {
                return _Port;
            }
            set
            {
                if (base.Set(Port_Property, ref _Port, value))
                {

                }
            }
        }

		//
		// IsAuthenticationRequired Property
		//
		[JsonProperty(PropertyName = "AuthRequired")]
		private const string IsAuthenticationRequired_Property = "IsAuthenticationRequired";
		private bool _IsAuthenticationRequired = false;
		public bool IsAuthenticationRequired
		{
			get
			{
				return _IsAuthenticationRequired;
			}
			set
			{
				if(base.Set(IsAuthenticationRequired_Property, ref _IsAuthenticationRequired, value))
				{
					
				}
			}
		}

        public ProxyConfig()
        { 
        }

        public Object Clone()
        {
            // The copy gets the same Username and Password strings; strings cannot change, so the
            // two objects stay independent.
            return new ProxyConfig()
            {
                IsCustomEnabled = this.IsCustomEnabled,
                IsAuthenticationRequired = this.IsAuthenticationRequired,
                Username = this.Username,
                Password = this.Password,
                Uri = this.Uri,
                Port = this.Port
            };
        }

        public IProxyConfig Copy()
        {
            return (IProxyConfig)this.Clone();
        }

        public async override Task<bool> Validate()
        {
            // Base checks run first, and the return below reads HasErrors only after every check
            // has run.
            await base.Validate();

            // With the custom proxy off none of the fields below are checked, so an empty address
            // or a missing port is accepted.
            if (IsCustomEnabled)
            {
                ValidateValue(Uri_Property, err =>
                    {
                        if (String.IsNullOrWhiteSpace(Uri))
                        {
                            err.Add("Empty uri");
                        }
                    });

                ValidateValue(Port_Property, err =>
                    {
                        // Null and negative ports fail; zero and any positive number pass with no
                        // upper bound, so 70000 is accepted.
                        if (Port == null || Port < 0)
                        {
                            err.Add("Invalid port");
                        }
                    });

				// Reached only when a custom proxy is on, after the address and port checks.
				ValidateCredentials();
            }

            return !HasErrors;
        }

		private void ValidateCredentials()
		{
			if (IsAuthenticationRequired)
			{
				// When both username and password are blank, the requirement is switched off
				// instead of reported, through the setter so that bindings see the change. One
				// blank field with the other filled gives an error for the blank one only: a
				// username with an empty password yields just "Empty password".
				if (String.IsNullOrWhiteSpace(Username) && String.IsNullOrWhiteSpace(Password))
				{
					IsAuthenticationRequired = false;
				}
				else
				{
					ValidateValue(Username_Property, err =>
						{
							if (String.IsNullOrWhiteSpace(Username))
							{
								err.Add("Empty username");
							}
						});

					ValidateValue(Password_Property, err =>
						{
							if (String.IsNullOrWhiteSpace(Password))
							{
								err.Add("Empty password");
							}
						});
				}
			}
		}
    }
}
