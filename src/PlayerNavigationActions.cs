using UnityEngine;
using InControl;

// This custom PlayerActionSet does not need to be wrapped in a MonoBehaviour
// because it does not register for any Unity callbacks.
// It is quite simple to setup.
// Actions are created as publicly settable fields in the constructor.
public class PlayerNavigationActions : PlayerActionSet
{	
	public PlayerAction NavigateUp;
	public PlayerAction NavigateDown;
	public PlayerAction NavigateLeft;
	public PlayerAction NavigateRight;
	public PlayerAction Accept;
	public PlayerAction Cancel;
	public PlayerAction Menu;
	public PlayerAction DeleteSave;
	public PlayerAction AnyKey;
	public PlayerAction Tutorial;
	public PlayerAction Skip;
	public PlayerAction DisplayControls;

	public PlayerNavigationActions()
	{
		NavigateUp = CreatePlayerAction( "NavigateUp" );
		NavigateDown = CreatePlayerAction( "NavigateDown" );
		NavigateLeft = CreatePlayerAction("NavigateLeft");
		NavigateRight = CreatePlayerAction("NavigateRight");
		Accept = CreatePlayerAction( "Accept" );
		Cancel = CreatePlayerAction( "Cancel" );
		Menu = CreatePlayerAction("Menu");
		DeleteSave = CreatePlayerAction ("DeleteSave");
		AnyKey = CreatePlayerAction ("AnyKey");
		Tutorial = CreatePlayerAction ("Tutorial");
		Skip = CreatePlayerAction ("Skip");
		DisplayControls = CreatePlayerAction ("DisplayControls");
	}

	/// <summary>
	/// Builds the menu set with its default bindings. Unlike the gameplay set, it has one action
	/// per purpose holding both keyboard and gamepad bindings.
	/// </summary>
	public static PlayerNavigationActions CreateWithDefaultBindings()
	{
		PlayerNavigationActions playerActions = new PlayerNavigationActions ();

		// Add two default bindings for the navigate up action: the W key and the up arrow.
		playerActions.NavigateUp.AddDefaultBinding( Key.W );
		playerActions.NavigateUp.AddDefaultBinding( Key.UpArrow );
	

		// Add a Controller binding for the navigate up action
		// The following shows how bindings can be added in a more compact form.
		playerActions.NavigateUp.AddDefaultBinding( InputControlType.DPadUp, InputControlType.LeftStickUp );

		// Add two default bindings for the navigate down action: the S key and the down arrow.
		playerActions.NavigateDown.AddDefaultBinding( Key.S );
		playerActions.NavigateDown.AddDefaultBinding( Key.DownArrow );
	

		// Add a Controller binding for the navigate down action
		// The following shows how bindings can be added in a more compact form.
		playerActions.NavigateDown.AddDefaultBinding( InputControlType.DPadDown, InputControlType.LeftStickDown);



		// Add two default bindings for the navigate left action: the A key and the left arrow.
		playerActions.NavigateLeft.AddDefaultBinding( Key.A );
		playerActions.NavigateLeft.AddDefaultBinding( Key.LeftArrow );
	

		// Add a Controller binding for the navigate left action
		// The following shows how bindings can be added in a more compact form.
		playerActions.NavigateLeft.AddDefaultBinding( InputControlType.DPadLeft, InputControlType.LeftStickLeft );


		// Add two default bindings for the navigate right action: the D key and the right arrow.
		playerActions.NavigateRight.AddDefaultBinding( Key.D );
		playerActions.NavigateRight.AddDefaultBinding( Key.RightArrow );
	

		// Add a Controller binding for the navigate right action
		// The following shows how bindings can be added in a more compact form.
		playerActions.NavigateRight.AddDefaultBinding( InputControlType.DPadRight, InputControlType.LeftStickRight );

		// Add two default bindings for the accept action: the Enter key and the Space key.
		playerActions.Accept.AddDefaultBinding( Key.Return );
		playerActions.Accept.AddDefaultBinding(Key.Space);

		// Add a Controller binding for the accept action
		// The following shows how bindings can be added in a more compact form.
		playerActions.Accept.AddDefaultBinding(InputControlType.Action1);


		// Add two default bindings for the cancel action: the Backspace key and the Escape key.
		playerActions.Cancel.AddDefaultBinding(Key.Backspace);
		// Escape and Backspace are bound to both Cancel and Menu, so one press sets off both
		// actions.
		playerActions.Cancel.AddDefaultBinding(Key.Escape);

		// Add a Controller binding for the cancel action
		// The following shows how bindings can be added in a more compact form.
		playerActions.Cancel.AddDefaultBinding(InputControlType.Action2);

		// Add two default bindings for the menu action: the escape key and the backspace key.
		playerActions.Menu.AddDefaultBinding(Key.Escape);
		// These are default bindings, so they are not affected by UnsetDuplicateBindingsOnSet,
		// which acts only when a binding is set by listening.
		playerActions.Menu.AddDefaultBinding(Key.Backspace);

		// Add a Controller binding for the menu action
		// The following shows how bindings can be added in a more compact form.
		playerActions.Menu.AddDefaultBinding(InputControlType.Command);

		// Add a default binding for the DeleteSave action: the delete key
		playerActions.DeleteSave.AddDefaultBinding( Key.Delete );

		// Add a Controller binding for the DeleteSave action
		playerActions.DeleteSave.AddDefaultBinding( InputControlType.Action4 );

		// Add all action to respond to when any button of the controller is pressed
		playerActions.AnyKey.AddDefaultBinding(InputControlType.Action1);
		// AnyKey holds only gamepad buttons; keyboard presses never trigger it.
		playerActions.AnyKey.AddDefaultBinding(InputControlType.Action2);
		playerActions.AnyKey.AddDefaultBinding(InputControlType.Action3);
		playerActions.AnyKey.AddDefaultBinding(InputControlType.Action4);
		playerActions.AnyKey.AddDefaultBinding(InputControlType.RightBumper);
		playerActions.AnyKey.AddDefaultBinding(InputControlType.RightTrigger);
		playerActions.AnyKey.AddDefaultBinding(InputControlType.LeftBumper);
		playerActions.AnyKey.AddDefaultBinding(InputControlType.LeftTrigger);

		// Reactivate the tutorial at the end of the game
		playerActions.Tutorial.AddDefaultBinding(Key.T);

		// Action4 is also bound to DeleteSave, Skip and AnyKey, so code reading these actions must
		// work out which one counts in the current context.
		playerActions.Tutorial.AddDefaultBinding(InputControlType.Action4);

		// Skip tutorial events
		playerActions.Skip.AddDefaultBinding(Key.K);

		// K skips here but is also Attack3PC's default key in the gameplay set; the two sets are
		// separate, so this does not clash.
		playerActions.Skip.AddDefaultBinding(InputControlType.Action4);

		// Display the controls if there are tutorial events in the current scene
		playerActions.DisplayControls.AddDefaultBinding(Key.Tab);

		// RightStickButton is the stick being pressed in, not moved.
		playerActions.DisplayControls.AddDefaultBinding(InputControlType.RightStickButton);

		// Make left/right/up/down actions listen for input from input devices that it does not recognize.
		// These are very uncommon, such as the keypad keys on an Apple keyboard.
		// Enabling this means that the actions can be bound to keys unknown to InControl,
		// extending the amount of useful work this library can do in extreme edge cases.
		// Note that Unknown controllers can only send button controls, not analog inputs,
		// because the behavior for these is undefined.
		playerActions.ListenOptions.IncludeUnknownControllers = true;

		// Set the maximum number of bindings an action can have to 2.
		playerActions.ListenOptions.MaxAllowedBindings = 2;

		// Automatically unset duplicate bindings when they are set.
		playerActions.ListenOptions.UnsetDuplicateBindingsOnSet = true;

		// Enable including mouse buttons when listening. 
		playerActions.ListenOptions.IncludeMouseButtons = true;

		// Cancel listening when Escape is pressed
		playerActions.ListenOptions.OnBindingFound = ( action, binding ) => {
			// Escape is rejected while listening even though it is a default binding for Cancel
			// and Menu.
			if (binding == new KeyBindingSource( Key.Escape ))
			{
				// Returning false only rejects this input, so listening has to be stopped here as
				// well.
				action.StopListeningForBinding();
				return false;
			}
			return true;
		};

		// Do something when listening is done
		playerActions.ListenOptions.OnBindingAdded += ( action, binding ) => {
			Debug.Log( "Binding added... " + binding.DeviceName + ": " + binding.Name );

		};

		// Do something when a binding is rejected
		playerActions.ListenOptions.OnBindingRejected += ( action, binding, reason ) => {
			Debug.Log( "Binding rejected... " + reason );
		};
		
		return playerActions;
	}
}
