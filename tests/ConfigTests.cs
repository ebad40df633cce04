/*
 * Checks two settings that jobs read back: the age gate's feature flags by age, and a button swap
 * surviving a restart. The age test steps through ages around the threshold and past MAX_AGE,
 * resetting to an age-5 policy between steps. The swap test saves the layout, reloads the prefs
 * and boots the game host again before reading the button names.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The settings the jobs read: the age gate's policy, the saved button layout.</summary>
    public class ConfigTests
    {
        [Fact]
        public void AgeGateTurnsFeaturesOnFromThresholdAndRefusesOverMax()
        {
            World.NewDevice();
            bool[] Flags() => new[] { AgeGatePolicy.IsPushNotificationsAvailable, AgeGatePolicy.IsSocialNetworksAvailable, AgeGatePolicy.IsAdsAvailable };
            Assert.True(AgeGatePolicy.IsValidAge(12));
            Assert.Equal(new[] { false, false, false }, Flags());
            Assert.True(AgeGatePolicy.IsValidAge(13));
            Assert.Equal(new[] { true, true, true }, Flags());
            // An age-5 policy turns all three flags off, so each following check starts from all
            // off.
            AgeGatePolicy.SetUserPolicyByAge(5);
            Assert.True(AgeGatePolicy.IsValidAge(-1));             // age not disclosed: everything on
            Assert.Equal(new[] { true, true, true }, Flags());
            AgeGatePolicy.SetUserPolicyByAge(5);
            Assert.True(AgeGatePolicy.IsValidAge(AgeGatePolicy.MAX_AGE));
            AgeGatePolicy.SetUserPolicyByAge(5);
            Assert.False(AgeGatePolicy.IsValidAge(AgeGatePolicy.MAX_AGE + 1));
            Assert.Equal(new[] { false, false, false }, Flags()); // refused: policy left as it was
        }

        [Fact]
        public void SwappedButtonsComeBackAfterRestart()
        {
            World.Boot();
            GameInputController.Instance.SwapButton(InControl.InputControlType.Action1, InControl.InputControlType.Action2);
            GameInputController.Instance.SaveInputSettings();
            // The reload makes the boot below read the layout from stored prefs rather than
            // memory.
            PlayerPrefs.Save(); PlayerPrefs.Reload();
            Player.GameHost.Boot();
            Assert.Equal("Jump", GameInputController.Instance.GetNameBtnByCtrlType(InControl.InputControlType.Action1));
            Assert.Equal("Attack", GameInputController.Instance.GetNameBtnByCtrlType(InControl.InputControlType.Action2));
        }
    }
}
