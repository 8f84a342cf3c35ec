using System;
using System.Reflection;
using SecurityGuard;
using Xunit;
using ZENRATOR;

namespace WELTEZA.Tests
{
    public class SecurityGuardTests
    {
        /// <summary>
        /// Makes this test assembly a Security Guard module DLL built against this WELTEZACommon.
        /// </summary>
        public class Module : ISecurityGuardGadget
        {
            public bool Authenticate() { return true; }
            public void SetMaskActionCallback(Action<bool> callback) { }
        }

        [Fact]
        public void ValidatorAcceptsOnlyModulesReferencingThisWeltezaCommon()
        {
            AssemblyName sdk = typeof(IGadget).Assembly.GetName();
            AssemblyName otherSdk = new AssemblyName(sdk.FullName) { Version = new Version(9, 9, 9, 9) };
            string module = typeof(Module).Assembly.Location;
            var factory = new SecurityGadgetValidatorFactory();
            try
            {
                SecurityGadgetValidator validator = factory.CreateSecurityGadgetValidator("SecurityGuardValidator");
                validator.SetTargetSDKInfo(sdk);
                Assert.True(validator.Validate(module));
                Assert.False(validator.Validate(typeof(PluginLib.PluginBase).Assembly.Location));

                validator.SetTargetSDKInfo(otherSdk);
                Assert.False(validator.Validate(module));
            }
            finally
            {
                factory.Unload();
            }
        }
    }
}
