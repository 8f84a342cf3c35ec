using System;
using System.Linq;
using System.Reflection;
using ZENRATOR;

namespace SecurityGuard
{
    /// <summary>
    /// Owns the domain the module DLLs are checked in, so the DLLs loaded only for checking are
    /// released by Unload.
    /// </summary>
    internal class SecurityGadgetValidatorFactory
    {
        private AppDomain _validationDomain;

        /// <summary>
        /// Creates a new domain named domainName and a validator inside it; every call on the
        /// returned proxy crosses into that domain.
        /// </summary>
        public SecurityGadgetValidator CreateSecurityGadgetValidator(string domainName)
        {
            _validationDomain = AppDomain.CreateDomain(domainName);
            return _validationDomain.CreateInstanceFromAndUnwrap(
                typeof(SecurityGadgetValidator).Assembly.Location,
                typeof(SecurityGadgetValidator).FullName) as SecurityGadgetValidator;
        }

        public void Unload()
        {
            if (_validationDomain != null)
            {
                AppDomain.Unload(_validationDomain);
                _validationDomain = null;
            }
        }
    }

    /// <summary>
    /// Lives in the validation domain. A DLL passes when it references the SDK with the same full
    /// name as the loaded one and holds a type assignable to ISecurityGuardGadget.
    /// </summary>
    internal class SecurityGadgetValidator : MarshalByRefObject
    {
        AssemblyName _sdkName;

        public void SetTargetSDKInfo(AssemblyName sdkName)
        {
            _sdkName = sdkName;
        }

        /// <summary>
        /// A native DLL throws BadImageFormatException from LoadFile. With no SDK name set, no DLL
        /// passes.
        /// </summary>
        public bool Validate(string path)
        {
            Assembly testedAssembly = Assembly.LoadFile(path);

            AssemblyName sdkReference = testedAssembly.GetReferencedAssemblies().FirstOrDefault(
                asmName => _sdkName != null && asmName.Name == _sdkName.Name);
            // Full display names are compared, so version, culture and public key token must all
            // match.
            if (sdkReference == null || sdkReference.ToString() != _sdkName.ToString())
            {
                return false;
            }

            return testedAssembly.GetTypes().Any(type => typeof(ISecurityGuardGadget).IsAssignableFrom(type));
        }
    }
}
