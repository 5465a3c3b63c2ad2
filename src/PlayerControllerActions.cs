using UnityEngine;
using System.Xml.Serialization;
using InControl;

// This custom PlayerActionSet does not need to be wrapped in a MonoBehaviour
// because it does not register for any Unity callbacks.
// It is quite simple to setup.
// Actions are created as publicly settable fields in the constructor.
public class PlayerControllerActions : PlayerActionSet
{
	public PlayerAction LeftController;
	public PlayerAction RightController;
	public PlayerAction DownController;
	public PlayerAction UpController;
	public PlayerAction LeftPC;
	public PlayerAction RightPC;
	public PlayerAction DownPC;
	public PlayerAction UpPC;
	public PlayerAction Attack1Controller;
	public PlayerAction Attack2Controller;
	public PlayerAction Attack3Controller;
	public PlayerAction JumpController;
	public PlayerAction DodgeController;
	public PlayerAction Attack1PC;
	public PlayerAction Attack2PC;
	public PlayerAction Attack3PC;
	public PlayerAction JumpPC;
	public PlayerAction DodgePC;
	public PlayerAction AnyKey;

	public PlayerControllerActions()
	{
		LeftController = CreatePlayerAction("Move Left Controller");
		RightController = CreatePlayerAction("Move Right Controller");
		DownController = CreatePlayerAction ("Crouch Controller");
		UpController = CreatePlayerAction ("Interact Controller");
		Attack1Controller = CreatePlayerAction ("Attack 1 Controller");
		Attack2Controller = CreatePlayerAction ("Attack 2 Controller");
		Attack3Controller = CreatePlayerAction ("Attack 3 Controller");
		JumpController = CreatePlayerAction ("Jump Controller");	
		DodgeController = CreatePlayerAction ("Dodge Controller");
		LeftPC = CreatePlayerAction("Move Left PC");
		RightPC = CreatePlayerAction("Move Right PC");
		DownPC = CreatePlayerAction ("Crouch PC");
		UpPC = CreatePlayerAction ("Interact PC");
		Attack1PC = CreatePlayerAction ("Attack 1 PC");
		Attack2PC = CreatePlayerAction ("Attack 2 PC");
		Attack3PC = CreatePlayerAction ("Attack 3 PC");
		JumpPC = CreatePlayerAction ("Jump PC");	
		DodgePC = CreatePlayerAction ("Dodge PC");
		AnyKey = CreatePlayerAction ("Any Key");
	}

	/// <summary>
	/// Starts a rebind for one gameplay action. The index follows menu order, not field order: 0
	/// left, 1 right, 2 down, 3 jump, 4–6 attacks 1–3, 7 dodge, 8 interact. Indexes outside 0–8 do
	/// nothing. Only the action matching the last used input type is rebound.
	/// </summary>
	public void ChangeBinding(PlayerControllerActions playerControlActions, int actionIndex){
		// Only one listen may run on this set at a time; a second request while waiting for input
		// is ignored rather than restarting it.
		if(playerControlActions.IsListeningForBinding)
			return;
		// Keyboard or mouse as the last input rebinds the PC action; any other source, including a
		// gamepad, rebinds the Controller action.
		if(playerControlActions.LastInputType == BindingSourceType.KeyBindingSource || playerControlActions.LastInputType == BindingSourceType.MouseBindingSource){
			switch(actionIndex){
				case 0:
					LeftPC.ListenForBinding();
					break;
				case 1:
					RightPC.ListenForBinding();
					break;
				case 2:
					DownPC.ListenForBinding();
					break;
				case 3:
					JumpPC.ListenForBinding();
					break;
				case 4:
					Attack1PC.ListenForBinding();
					break;
				case 5:
					Attack2PC.ListenForBinding();
					break;
				case 6:
					Attack3PC.ListenForBinding();
					break;
				case 7:
					DodgePC.ListenForBinding();
					break;
				case 8:
					UpPC.ListenForBinding();
					break;
			}
		}
		else{
				switch(actionIndex){
				case 0:
					LeftController.ListenForBinding();
					break;
				case 1:
					RightController.ListenForBinding();
					break;
				case 2:
					DownController.ListenForBinding();
					break;
				case 3:
					JumpController.ListenForBinding();
					break;
				case 4:
					Attack1Controller.ListenForBinding();
					break;
				case 5:
					Attack2Controller.ListenForBinding();
					break;
				case 6:
					Attack3Controller.ListenForBinding();
					break;
				case 7:
					DodgeController.ListenForBinding();
					break;
				case 8:
					UpController.ListenForBinding();
					break;
			}
		}

	}


	/// <summary>
	/// Builds the gameplay set with its default bindings. Each action is split into PC and
	/// Controller variants, so resetting or rebinding one device type leaves the other's bindings
	/// alone.
	/// </summary>
	public static PlayerControllerActions CreateWithDefaultBindings()
	{
		PlayerControllerActions playerActions = new PlayerControllerActions ();

		// Add two default bindings for the left action: the left arrow key and the A key.
		playerActions.LeftPC.AddDefaultBinding( Key.A );
		// LeftPC starts with two bindings, already at the MaxAllowedBindings limit set below.
		playerActions.LeftPC.AddDefaultBinding( Key.LeftArrow );

		// Add a Controller binding for the left action
		// The following shows how bindings can be added in a more compact form.
		playerActions.LeftController.AddDefaultBinding( InputControlType.DPadLeft, InputControlType.LeftStickLeft );

		// Add two default bindings for the right action: the right arrow key and the D key.
		playerActions.RightPC.AddDefaultBinding( Key.D );
		playerActions.RightPC.AddDefaultBinding( Key.RightArrow );

		// Add a Controller binding for the right action
		// The following shows how bindings can be added in a more compact form.
		playerActions.RightController.AddDefaultBinding( InputControlType.DPadRight, InputControlType.LeftStickRight );

		// Add two default bindings for the down action: the down arrow key and the S key.
		playerActions.DownPC.AddDefaultBinding( Key.S );
		playerActions.DownPC.AddDefaultBinding( Key.DownArrow );

		// Add a Controller binding for the down action
		// The following shows how bindings can be added in a more compact form.
		playerActions.DownController.AddDefaultBinding( InputControlType.DPadDown, InputControlType.LeftStickDown);

		// Add two default bindings for the attack1 action: the J key and the left mouse button (LMB).
		playerActions.Attack1PC.AddDefaultBinding( Key.J );
		// Mouse bindings sit on the PC actions, so clicks count as the same input type as the
		// keyboard in ChangeBinding.
		playerActions.Attack1PC.AddDefaultBinding( Mouse.LeftButton );

		// Add a Controller binding for the attack1 action
		// The following shows how bindings can be added in a more compact form.
		playerActions.Attack1Controller.AddDefaultBinding( InputControlType.Action3, InputControlType.RightBumper );

		// Add two default bindings for the attack2 action: the L key and the right mouse button (RMB).
		playerActions.Attack2PC.AddDefaultBinding( Key.L );
		playerActions.Attack2PC.AddDefaultBinding( Mouse.RightButton );

		// Add a Controller binding for the attack2 action
		// The following shows how bindings can be added in a more compact form.
		playerActions.Attack2Controller.AddDefaultBinding( InputControlType.RightTrigger );

		// Add two default bindings for the attack3 action: the K key and the middle mouse button (MMB).
		playerActions.Attack3PC.AddDefaultBinding( Key.K );
		playerActions.Attack3PC.AddDefaultBinding( Mouse.MiddleButton );

		// Add a Controller binding for the attack3 action
		// The following shows how bindings can be added in a more compact form.
		playerActions.Attack3Controller.AddDefaultBinding( InputControlType.LeftBumper, InputControlType.Action4 );

		// Add a default binding for the jump action: the Space key.
		playerActions.JumpPC.AddDefaultBinding( Key.Space );

		// Add a Controller binding for the jump action
		// The following shows how bindings can be added in a more compact form.
		playerActions.JumpController.AddDefaultBinding( InputControlType.Action1);

		// Add a default binding for the dodge action: the left shift key.
		playerActions.DodgePC.AddDefaultBinding( Key.LeftShift );

		// Add a Controller binding for the dodge action
		// The following shows how bindings can be added in a more compact form.
		playerActions.DodgeController.AddDefaultBinding( InputControlType.Action2, InputControlType.LeftTrigger);

		// Add two default bindings for the interact action: the up arrow key and the W key.
		playerActions.UpPC.AddDefaultBinding(Key.W);
		playerActions.UpPC.AddDefaultBinding(Key.UpArrow);

		// Add a Controller binding for the interact action
		playerActions.UpController.AddDefaultBinding(InputControlType.DPadUp);

		// Make left/right/down/attack/jump/dodge actions listen for input from input devices that it does not recognize.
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

		// You can include modifier keys combos (like LeftShift+M) as first class bindings:
		playerActions.ListenOptions.IncludeModifiersAsFirstClassKeys = true;

		// Cancel listening when Escape is pressed
		playerActions.ListenOptions.OnBindingFound = ( action, binding ) => {
			// Escape is kept for cancelling, so it can never become a gameplay binding through
			// listening.
			if (binding == new KeyBindingSource( Key.Escape ))
			{
				// Listening is stopped by hand here, since returning false only rejects this one
				// input.
				action.StopListeningForBinding();
				// OptionsManager may be missing, for example when rebinding runs outside the
				// options scene, so the null check keeps the cancel from throwing.
				if(OptionsManager.instance != null)
					OptionsManager.instance.EndBinding();
				// False rejects the input, so OnBindingAdded does not run for Escape.
				return false;
			}
			// True accepts any other input and lets the binding be added.
			return true;
		};

		// Do something when listening is done
		playerActions.ListenOptions.OnBindingAdded += ( action, binding ) => {
			Debug.Log( "Binding added... " + binding.DeviceName + ": " + binding.Name );

			// Tells the options menu that the rebind is done. This runs only on success; a cancel
			// reaches EndBinding through the Escape path above.
			if(OptionsManager.instance != null)
				OptionsManager.instance.EndBinding();
		};

		// Do something when a binding is rejected
		playerActions.ListenOptions.OnBindingRejected += ( action, binding, reason ) => {
			Debug.Log( "Binding rejected... " + reason );
		};
		
		return playerActions;
	}


}
