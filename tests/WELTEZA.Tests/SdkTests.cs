/*
 * Unit tests for SDK helpers that need no service. Mediator routes messages to registered
 * IColleague objects, stops delivering once a colleague is unregistered, and keeps reaching live
 * colleagues after another one has been garbage-collected. PasswordRule rates strength from length
 * and character classes and accepts only printable ASCII without spaces.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security;
using Xunit;
using ZENRATOR;

namespace WELTEZA.Tests
{
    public class SdkTests
    {
        class Colleague : IColleague
        {
            public Mediator Mediator { get; set; }
            public readonly List<object> Received = new List<object>();
            /// <summary>
            /// Records only the payload, so tests compare the sequence of values each colleague
            /// received.
            /// </summary>
            public void MessageNotification(string message, object args) { Received.Add(args); }
        }

        [Fact]
        public void MediatorDeliversToRegisteredColleaguesUntilUnregistered()
        {
            var mediator = new Mediator();
            var first = new Colleague();
            var second = new Colleague();
            // The first colleague is registered for two messages. Unregistering it later removes
            // only "Page", so it receives 1 but not 2.
            mediator.Register(first, new[] { "Page", "Other" });
            mediator.Register(second, "Page");

            mediator.NotifyColleagues("Page", 1);
            mediator.Unregister(first, "Page");
            mediator.NotifyColleagues("Page", 2);
            // No colleague is registered for "Nobody", so this notification reaches neither list.
            mediator.NotifyColleagues("Nobody", 3);

            Assert.Equal(new object[] { 1 }, first.Received);
            Assert.Equal(new object[] { 1, 2 }, second.Received);
        }

        /// <summary>
        /// NoInlining keeps the new colleague in its own frame, so no local in the test keeps it
        /// reachable and the collection below can reclaim it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RegisterShortLived(Mediator mediator)
        {
            mediator.Register(new Colleague(), "Page");
        }

        [Fact]
        public void MediatorDropsCollectedColleagueAndStillReachesTheLiveOne()
        {
            var mediator = new Mediator();
            RegisterShortLived(mediator);
            var alive = new Colleague();
            mediator.Register(alive, "Page");
            // After the collection the mediator is left with a dead registration. The two
            // notifications check that delivery still reaches the live colleague both times.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            mediator.NotifyColleagues("Page", "x");
            mediator.NotifyColleagues("Page", "y");

            Assert.Equal(new object[] { "x", "y" }, alive.Received);
        }

        static SecureString Secure(string text)
        {
            var s = new SecureString();
            foreach (var c in text) s.AppendChar(c);
            return s;
        }

        /// <summary>
        /// "a1!" has three character classes but only three characters, so it is Weak. Eight
        /// letters alone are also Weak. Adding a digit gives Medium, adding a symbol as well gives
        /// Strong, and an empty password gives None.
        /// </summary>
        [Theory]
        [InlineData("", PasswordStrength.None)]
        [InlineData("a1!", PasswordStrength.Weak)]
        [InlineData("abcdefgh", PasswordStrength.Weak)]
        [InlineData("abcdefg1", PasswordStrength.Medium)]
        [InlineData("abcdefg1!", PasswordStrength.Strong)]
        public void PasswordStrengthFollowsLengthAndCharacterClasses(string password, PasswordStrength expected)
        {
            Assert.Equal(expected, PasswordRule.ConfirmStrength(Secure(password)));
        }

        /// <summary>
        /// '~' and '!' are accepted, while a space and the non-ASCII 'é' are each enough to reject
        /// the password.
        /// </summary>
        [Theory]
        [InlineData("Abc~123!", true)]
        [InlineData("abc 123", false)]
        [InlineData("abc\u00e9", false)]
        public void PasswordValidCharactersArePrintableAscii(string password, bool expected)
        {
            Assert.Equal(expected, PasswordRule.IsValidPassword(Secure(password)));
        }
    }
}
