/*
 * Covers two parts of Security Guard. The validator accepts a module assembly only while the
 * target SDK identity it is given matches the WELTEZACommon the assembly was built against. The
 * SystemRestriction module, sending through the console's matrix, applies settings that a fresh
 * instance then reads back through the shared service on OnShow.
 */
using System;
using System.Reflection;
using SecurityGuard;
using WELTEZA2Console;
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
            /// <summary>
            /// Always authenticates and ignores the mask callback; the validator test only needs
            /// the type to exist in this assembly.
            /// </summary>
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
                // PluginLib's assembly is rejected under the same SDK identity.
                Assert.False(validator.Validate(typeof(PluginLib.PluginBase).Assembly.Location));

                validator.SetTargetSDKInfo(otherSdk);
                Assert.False(validator.Validate(module));
            }
            finally
            {
                // Unloads whatever the factory loaded, even when an assertion fails.
                factory.Unload();
            }
        }
    }

    [Collection("Service")]
    public class SystemRestrictionTests
    {
        public SystemRestrictionTests(ServiceFixture service)
        {
            service.Server.Reset();
        }

        /// <summary>
        /// The module as Security Guard hosts it, sending through the console; Init would also build
        /// its WPF view, so only the matrix is handed in.
        /// </summary>
        static SystemRestriction.SystemRestriction Module()
        {
            var module = new SystemRestriction.SystemRestriction();
            // The matrix property is assigned by reflection on GadgetBase rather than through
            // Init.
            typeof(GadgetBase).GetProperty("MatrixService").SetValue(module, new MainWindowViewModel());
            return module;
        }

        [Fact]
        public void AppliedSettingsAreWhatTheNextShowReads()
        {
            var module = Module();
            // After a reset the service holds no restriction settings, and simply showing the
            // module leaves IsListChanged false.
            module.OnShow();
            Assert.False(module.IsListChanged);
            Assert.False(module.IsRegistryEditor);

            module.IsRegistryEditor = true;
            module.IsLockScreen = true;
            module.SelectedIndex = 4;
            Assert.True(module.IsListChanged);
            // SetSetting is non-public, so it is invoked by reflection. Its bool result says
            // whether the service accepted the settings.
            bool applied = (bool)typeof(SystemRestriction.SystemRestriction).GetMethod("SetSetting", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(module, null);

            // A separate instance reads from the service on OnShow, so its values come from the
            // service and not from the first instance's fields. DirectX3D was never changed and
            // stays false.
            var shown = Module();
            shown.OnShow();
            Assert.True(applied);
            Assert.True(shown.IsRegistryEditor);
            Assert.True(shown.IsLockScreen);
            Assert.Equal(4, shown.SelectedIndex);
            Assert.False(shown.IsDirectX3D);
            Assert.False(shown.IsListChanged);
        }
    }
}
