/*
 * Defines the named InControl actions the input controller polls: six buttons, Option, Menu, Back,
 * and four directions combined into a two-axis Move. Neither the constructor nor the factory adds
 * bindings. The factory only installs the callbacks InControl uses while listening for a new
 * binding: one filters what may be bound, and two log additions and rejections.
 */
using InControl;


public class GenesisPlayerActions : PlayerActionSet
{
    public PlayerAction Skill;
    public PlayerAction Hit;
    public PlayerAction Jump;
    public PlayerAction X;
    public PlayerAction Y;
    public PlayerAction Z;
    public PlayerAction Option;
    public PlayerAction Menu;
    public PlayerAction Left;
    public PlayerAction Right;
    public PlayerAction Up;
    public PlayerAction Down;
    public PlayerTwoAxisAction Move;
    public PlayerAction Back;

    public GenesisPlayerActions()
    {
        Skill = CreatePlayerAction("Skill");
        Hit = CreatePlayerAction("Hit");
        Jump = CreatePlayerAction("Jump");
        X = CreatePlayerAction("X");
        Y = CreatePlayerAction("Y");
        Z = CreatePlayerAction("Z");
        Option = CreatePlayerAction("Option");
        Menu = CreatePlayerAction("Menu");
        Left = CreatePlayerAction("Move Left");
        Right = CreatePlayerAction("Move Right");
        Up = CreatePlayerAction("Move Up");
        Down = CreatePlayerAction("Move Down");
        // Arguments follow InControl's negative-X, positive-X, negative-Y, positive-Y order, so
        // Down gives negative Y and Up positive Y, matching UpdateDPad's up-is-positive check.
        Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);
        Back = CreatePlayerAction("Back");
    }

    public static GenesisPlayerActions CreateWithDefaultBindings()
    {
        PhoenixDebug.Log("[Control] Genesis create with default binding", string.Empty);
        var playerActions = new GenesisPlayerActions();

		// Handle binding rejection.
	    playerActions.ListenOptions.OnBindingFound = (action, binding) =>
	    {
		    if (binding == new KeyBindingSource(Key.Escape))
		    {
			    action.StopListeningForBinding();
			    return false;
		    }
		    return true;
	    };

		playerActions.ListenOptions.OnBindingAdded += (action, binding) =>
	    {
		    PhoenixDebug.Log("[Control] Binding added... " + binding.DeviceName + ": " + binding.Name, string.Empty);
	    };

        // Logs only the rejection reason; the action and binding are not reported.
        playerActions.ListenOptions.OnBindingRejected += (action, binding, reason) =>
	    {
		    PhoenixDebug.Log("[Control] Binding rejected... " + reason, string.Empty);
	    };

        return playerActions;
    }
}
