/*
 * Checks that a cipher token made with one key parses back with a 32-byte id and a fresh
 * timestamp, and that the password helpers generate, rule-check and hash passwords.
 */
using System;
using DorriNo.Common.Authorization;
using DorriNo.Common.Cipher;
using Xunit;

namespace DorriNo.Tests
{
    public class CipherAndPasswordTests
    {
        [Fact]
        public void CipherTokenRoundTripsWithItsKeyOnly()
        {
            var key = new byte[32];
            key[0] = 7;
            var cipher = new CipherToken(key, null, null);
            var text = cipher.GenerateTokenString();
            var token = cipher.FromTokenString(text);
            Assert.Equal(32, token.Id.Length);
            Assert.True(token.VerifyTimestamp(TimeSpan.FromMinutes(1)));
            // A token generated with false parses back with a null Id, and a cipher built without
            // a key throws when it parses a string made with a key.
            Assert.Null(cipher.FromTokenString(cipher.GenerateTokenString(false)).Id);
            Assert.ThrowsAny<Exception>(() => new CipherToken(null, null, null).FromTokenString(text));
        }

        [Fact]
        public void PasswordRulesAndGeneratedPasswords()
        {
            var generated = Passwords.Generate();
            Assert.InRange(generated.Length, 12, 14);
            var groups = new[] { "0123456789".ToCharArray() };
            Assert.Equal(Passwords.PasswordRuleViolations.Empty, Passwords.ValidateRules("", 8, groups));
            // Violations combine as flags: "ab" is shorter than 8 and has no character from the
            // one digit group, so both bits are set, while the empty string is reported as Empty
            // alone.
            Assert.Equal(Passwords.PasswordRuleViolations.Short | Passwords.PasswordRuleViolations.MissingGroup, Passwords.ValidateRules("ab", 8, groups));
            Assert.Equal(Passwords.PasswordRuleViolations.None, Passwords.ValidateRules("abcdefg1", 8, groups));
            Assert.True(Passwords.ValidatePassword("x", Passwords.CreateHash("x")));
        }
    }
}
