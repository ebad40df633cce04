// Stand-in for InControl's player actions (PlayerActionSet, PlayerAction, PlayerTwoAxisAction, binding sources and
// listen options): the game adds no bindings, so no action is ever pressed. Not InControl itself.
using System;

namespace InControl
{
    public abstract class PlayerActionSet
    {
        public InputDevice Device { get; set; }
        public BindingListenOptions ListenOptions { get; set; } = new BindingListenOptions();

        protected PlayerAction CreatePlayerAction(string name) => new PlayerAction();
        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction) =>
            new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
        public void Destroy() { }
    }

    /// <summary>An action with no bindings: never pressed.</summary>
    public class PlayerAction
    {
        internal PlayerAction() { }
        public bool IsPressed => false;
        public bool WasPressed => false;
        public void StopListeningForBinding() { }
    }

    public class PlayerTwoAxisAction
    {
        readonly PlayerAction negX, posX, negY, posY;
        internal PlayerTwoAxisAction(PlayerAction negX, PlayerAction posX, PlayerAction negY, PlayerAction posY) { this.negX = negX; this.posX = posX; this.negY = negY; this.posY = posY; }
        public float X => (posX.IsPressed ? 1f : 0f) - (negX.IsPressed ? 1f : 0f);
        public float Y => (posY.IsPressed ? 1f : 0f) - (negY.IsPressed ? 1f : 0f);
    }

    /// <summary>Callbacks for listening for a new binding; nothing listens here, so they are only kept.</summary>
    public class BindingListenOptions
    {
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction, BindingSource, string> OnBindingRejected;
    }

    public abstract class BindingSource
    {
        public abstract string Name { get; }
        public abstract string DeviceName { get; }
    }

    public class KeyBindingSource : BindingSource
    {
        readonly Key key;
        public KeyBindingSource(Key key) { this.key = key; }
        public override string Name => key.ToString();
        public override string DeviceName => "Keyboard";
    }

    public enum Key { Escape }
}
