using System;
using System.Collections.Generic;

using SlimDX;
using SlimDX.Direct3D9;
using SlimDX.DirectInput;

using SlimDXRenderSystem.Core;

namespace SlimDXRenderSystem.Managers {
	/// <summary>
	/// DirectInput class. Initializes input devices and passes events to any other component
	/// by way of delegate methods.
	/// </summary>
	public class InputManager : Singleton<InputManager> {
		#region Fields

		// private com instances for the input devices:
		DirectInput dinput;
		Keyboard keyboard;
		KeyboardState oldKeyState;
		KeyboardState keyState;
		Mouse mouse;
		MouseState mouseState;
		MouseState oldMouseState;
		Joystick joystick;
		private bool acquiredMouse = false;
		private bool acquiredKeyboard = false;

		// A full push of a controller axis gives this value, so the handlers' divisors make small
		// steps per frame; roll is given in radians.
		const float AXIS_SCALE = 10f;
		const float ROLL_SCALE = 0.05f;
		// Sideways push that counts as a swipe, and the least time between two swipes:
		const float SWIPE_THRESHOLD = 5f;
		static readonly TimeSpan SWIPE_TIMEOUT = TimeSpan.FromSeconds(1);

		// Timeout reference for keypolling reduction:
		DateTime lastUpdateTime;
		DateTime lastSwipeTime;

		#region Actions
		
		Dictionary<Key, Action> keyClickActions;
		Dictionary<Key, Action<double>> keyIsPressedActions;
		Dictionary<Key, Action> keyIsReleasedActions;

		Dictionary<MouseObject, Action> mouseClickActions;
		Dictionary<MouseObject, Action> mouseIsPressedActions;
		Dictionary<MouseObject, Action> mouseIsReleasedActions;
		Dictionary<Key, Action<int, int, int>> mouseMoveKeyActions;
		Dictionary<MouseObject, Action<int, int, int>> mouseMoveButActions;
		Action<int, int, int> mouseMove;

		Dictionary<Key, Action<float, float, float>> controllerMoveKeyActions;
		Dictionary<Key, Action<float, float>> controllerRollKeyActions;
		Action swipeLeft;
		Action swipeRight;

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Gets the state of the mouse.
		/// </summary>
		/// <value>The state of the mouse.</value>
		public MouseState Mousestate
		{
			get { return mouseState; }
		}
		
		/// <summary>
		/// Gets the key click actions.
		/// </summary>
		/// <value>The key click actions.</value>
		public Dictionary<Key, Action> KeyClickActions
		{
			get { return keyClickActions; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [acquired mouse].
		/// </summary>
		/// <value><c>true</c> if [acquired mouse]; otherwise, <c>false</c>.</value>
		public bool AcquiredMouse
		{
			get { return acquiredMouse; }
			set { acquiredMouse = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [acquired keyboard].
		/// </summary>
		/// <value><c>true</c> if [acquired keyboard]; otherwise, <c>false</c>.</value>
		public bool AcquiredKeyboard
		{
			get { return acquiredKeyboard; }
			set { acquiredKeyboard = value; }
		}

		/// <summary>
		/// Gets the state of the key.
		/// </summary>
		/// <value>The state of the key.</value>
		public KeyboardState Keystate
		{
			get { return keyState; }
		}

		/// <summary>
		/// Gets the key is pressed actions.
		/// </summary>
		/// <value>The key is pressed actions.</value>
		public Dictionary<Key, Action<double>> KeyIsPressedActions
		{
			get { return keyIsPressedActions; }
		}
		#endregion


		#region Control methods

		/// <summary>
		/// Initializes the specified WND handle.
		/// </summary>
		/// <param name="wndHandle">The WND handle.</param>
		public void Initialize(IntPtr wndHandle) {
			dinput = new DirectInput();
			try {
				keyboard = new Keyboard(dinput);
				keyboard.SetCooperativeLevel(wndHandle, CooperativeLevel.Nonexclusive | CooperativeLevel.Foreground);
				mouse = new Mouse(dinput);
				mouse.SetCooperativeLevel(wndHandle, CooperativeLevel.Nonexclusive | CooperativeLevel.Foreground);
				// The first attached game controller, if there is one:
				foreach (DeviceInstance device in dinput.GetDevices(DeviceClass.GameController, DeviceEnumerationFlags.AttachedOnly)) {
					joystick = new Joystick(dinput, device.InstanceGuid);
					joystick.SetCooperativeLevel(wndHandle, CooperativeLevel.Nonexclusive | CooperativeLevel.Foreground);
					break;
				}
			} catch (Exception ex) {
				System.Windows.MessageBox.Show(ex.Message);
				return;
			}
			oldKeyState = new KeyboardState();
			oldMouseState = new MouseState();
			keyState = new KeyboardState();
			mouseState = new MouseState();
			// Remember the time for timeout-polling:
			lastUpdateTime = DateTime.Now;
			lastSwipeTime = DateTime.Now;
		}

		/// <summary>
		/// Adds a key that should be tested for clicked state each frame.
		/// </summary>
		/// <param name="key">The key.</param>
        /// <param name="action">The action.</param>
		public void AddKeyClickAction(Key key, Action action) {
			if (keyClickActions == null) keyClickActions = new Dictionary<Key,Action>();
			keyClickActions.Add(key, action);
		}

		/// <summary>
		/// Adds a key that should be tested for beeing pressed each
        /// frame.
		/// </summary>
		/// <param name="key">The key that needs to be pressed.</param>
		/// <param name="action">The action invoked.</param>
		public void AddKeyIsPressedAction(Key key, Action<double> action) {
			if (keyIsPressedActions == null) keyIsPressedActions = new Dictionary<Key,Action<double>>();
			keyIsPressedActions.Add(key, action);
		}

		/// <summary>
		/// Adds a key that should be tested for beeing realeased each
        /// frame.
		/// </summary>
		/// <param name="key">The key that needs to be released.</param>
        /// <param name="action">The action invoked.</param>
		public void AddKeyIsReleasedAction(Key key, Action action) {
			if (keyIsReleasedActions == null) keyIsReleasedActions = new Dictionary<Key,Action>();
			keyIsReleasedActions.Add(key, action);
		}

        /// <summary>
        /// Adds a mouse button click action.
        /// </summary>
        /// <param name="mouseBut">The mouse but.</param>
        /// <param name="action">The action.</param>
		public void AddMouseClickAction(MouseObject mouseBut, Action action) {
			if (mouseClickActions == null) mouseClickActions = new Dictionary<MouseObject,Action>();
			mouseClickActions.Add(mouseBut, action);
		}

        /// <summary>
        /// Adds a mouse is pressed action.
        /// </summary>
        /// <param name="mouseBut">The mouse but.</param>
        /// <param name="action">The action.</param>
		public void AddMouseIsPressedAction(MouseObject mouseBut, Action action) {
			if (mouseIsPressedActions == null) mouseIsPressedActions = new Dictionary<MouseObject,Action>();
			mouseIsPressedActions.Add(mouseBut, action);
		}

        /// <summary>
        /// Adds a mouse is released action.
        /// </summary>
        /// <param name="mouseBut">The mouse but.</param>
        /// <param name="action">The action.</param>
		public void AddMouseIsReleasedAction(MouseObject mouseBut, Action action) {
			if (mouseIsReleasedActions == null) mouseIsReleasedActions = new Dictionary<MouseObject,Action>();
			mouseIsReleasedActions.Add(mouseBut, action);
		}

        /// <summary>
        /// Adds a mouse move action, that is invoked only if a special keyboard button is pressed.
        /// </summary>
        /// <param name="key">The key that has to be pressed.</param>
        /// <param name="action">The action.</param>
        public void AddMouseMoveKeyAction(Key key, Action<int,int,int> action) {
			if (mouseMoveKeyActions == null) mouseMoveKeyActions = new Dictionary<Key, Action<int, int, int>>();
			mouseMoveKeyActions.Add(key, action);
		}

        /// <summary>
        /// Adds a mouse move action, that is invoked only if a special mouse button is pressed.
        /// </summary>
        /// <param name="mouseBut">The mouse but.</param>
        /// <param name="action">The action.</param>
        public void AddMouseMoveButAction(MouseObject mouseBut, Action<int, int, int> action) {
			if (mouseMoveButActions == null) mouseMoveButActions = new Dictionary<MouseObject, Action<int, int, int>>();
			mouseMoveButActions.Add(mouseBut, action);
		}

		/// <summary>
		/// Adds a mouse move action, that is invoked by any moving, but invokes no "mouse is pressed" action.
		/// </summary>
		/// <param name="action">The action.</param>
		public void AddMouseMoveAction(Action<int, int, int> action) {
			mouseMove = action;
		}

		/// <summary>
		/// Adds a controller move key action, with floats as args.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="action">The action.</param>
		public void AddControllerMoveKeyAction(Key key, Action<float, float, float> action) {
			if (controllerMoveKeyActions == null) controllerMoveKeyActions = new Dictionary<Key, Action<float, float, float>>();
			controllerMoveKeyActions.Add(key, action);
		}

		/// <summary>
		/// Adds a controller roll key action, with floats as args.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="action">The action.</param>
		public void AddControllerRollKeyAction(Key key, Action<float, float> action) {
			if (controllerRollKeyActions == null) controllerRollKeyActions = new Dictionary<Key, Action<float, float>>();
			controllerRollKeyActions.Add(key, action);
		}

		/// <summary>
		/// Adds a controller swipe left action.
		/// </summary>
		/// <param name="action">The action.</param>
		public void AddControllerSwipeLeftAction(Action action) {
			swipeLeft += action;
		}

		/// <summary>
		/// Adds a controller swipe right action.
		/// </summary>
		/// <param name="action">The action.</param>
		public void AddControllerSwipeRightAction(Action action) {
			swipeRight += action;
		}

		#endregion

		#region Update

		/// <summary>
		/// Called once per frame. Updates all input devices and possibly 
		/// invokes registered action delegates
		/// </summary>
		public void Update() {
			// Devices all not acquired by default.
			if (acquiredKeyboard) {
				UpdateKeyboard();
			}
			if (acquiredMouse) {
				UpdateMouse();
			}
			if (joystick != null) {
				UpdateController();
			}
		}

		/// <summary>
		/// Updates the controller: calls the actions of the held controller keys with its axes,
		/// or, with none held, a swipe action for a sideways push.
		/// </summary>
		private void UpdateController() {
			// Acquire and poll device
			if (joystick.Acquire().IsFailure) return;
			if (joystick.Poll().IsFailure) return;
			// Get new controller state
			JoystickState joystickState = joystick.GetCurrentState();
			if (Result.Last.IsFailure) return;

			float x = Axis(joystickState.X) * AXIS_SCALE;
			float y = Axis(joystickState.Y) * AXIS_SCALE;
			float z = Axis(joystickState.Z) * AXIS_SCALE;
			bool keyHeld = false;
			// Run controller move actions
			if (controllerMoveKeyActions != null) {
				foreach (Key key in controllerMoveKeyActions.Keys) {
					if (keyState.IsPressed(key)) {
						keyHeld = true;
						controllerMoveKeyActions[key](x, y, z);
					}
				}
			}
			// Run controller roll actions
			if (controllerRollKeyActions != null) {
				foreach (Key key in controllerRollKeyActions.Keys) {
					if (keyState.IsPressed(key)) {
						keyHeld = true;
						controllerRollKeyActions[key](Axis(joystickState.RotationZ) * ROLL_SCALE, z);
					}
				}
			}
			// Swipe at most once per timeout
			DateTime now = DateTime.Now;
			if (!keyHeld && Math.Abs(x) > SWIPE_THRESHOLD && now - lastSwipeTime > SWIPE_TIMEOUT) {
				lastSwipeTime = now;
				if (x < 0) {
					if (swipeLeft != null) swipeLeft();
				} else if (swipeRight != null) {
					swipeRight();
				}
			}
		}

		/// <summary>
		/// Updates the keyboard.
		/// </summary>
		private void UpdateKeyboard() {
			// Calculate time eplapsed since last update:
			DateTime now = DateTime.Now;
			TimeSpan elapsed = now - lastUpdateTime;
			// Acquire and poll device
			if (keyboard.Acquire().IsFailure) return;
			if (keyboard.Poll().IsFailure) return;
			// Get new key state
			keyState = keyboard.GetCurrentState();
			if (Result.Last.IsFailure) return;

			// Run element key pressed actions
			if (keyClickActions != null) {
				foreach (Key key in keyClickActions.Keys) {
					if (KeypressTest(key)) {
						keyClickActions[key]();
					}
				}
			}
			// Run element is pressed actions
			if (keyIsPressedActions != null) {
				foreach (Key key in keyIsPressedActions.Keys) {
					if (keyState.IsPressed(key)) {
						keyIsPressedActions[key](elapsed.TotalMilliseconds);
					}
				}
			}
			// Run element key released actions
			if (keyIsReleasedActions != null) {
				foreach (Key key in keyIsReleasedActions.Keys) {
					if (keyState.IsReleased(key)) {
						keyIsReleasedActions[key]();
					}
				}
			}
			// Remember old keys:
			oldKeyState = keyState;
			// Remember last update time:
			lastUpdateTime = now;
		}

		/// <summary>
		/// Updates the mouse.
		/// </summary>
		private void UpdateMouse() {
			// Acquire and poll device
			if (mouse.Acquire().IsFailure) return;
			if (mouse.Poll().IsFailure) return;
			// Get new mouse state
			mouseState = mouse.GetCurrentState();
			if (Result.Last.IsFailure) return;

			// Run element mouse click actions
			if (mouseClickActions != null) {
				foreach (MouseObject button in mouseClickActions.Keys) {
					if (MousepressTest(button)) {
						if (Math.Abs(mouseState.X) <= 1 && Math.Abs(mouseState.Y) <= 1 && Math.Abs(mouseState.Z) <= 1)
							// Make sure the mouse has hardly moved
							mouseClickActions[button]();
					}
				}
			}
			// Run element mouse is pressed actions
			if (mouseIsPressedActions != null) {
				foreach (MouseObject button in mouseIsPressedActions.Keys) {
					if (mouseState.IsPressed((int)button)) {
						mouseIsPressedActions[button]();
					}
				}
			}

			// Run element mouse is released actions
			if (mouseIsReleasedActions != null) {
				foreach (MouseObject button in mouseIsReleasedActions.Keys) {
					if (mouseState.IsReleased((int)button)) {
						mouseIsReleasedActions[button]();
					}
				}
			}

			// Do not find state if mousestate does not change between
			// Frames, just call action methodes with current state if
			// mousemove happened:
			if (mouseMoveKeyActions != null) {
				if (mouseState.X != 0 || mouseState.Y != 0 || mouseState.Z != 0) {
					foreach (Key key in mouseMoveKeyActions.Keys) {
						if (keyState.IsPressed(key)) {
							mouseMoveKeyActions[key](mouseState.X, mouseState.Y, mouseState.Z);
						}
					}
				}
			}
			// Do not find state if mousestate does not change between
			// Frames, just call action methodes with current state if
			// mousemove happened:
			if (mouseMoveButActions != null) {
				if (mouseState.X != 0 || mouseState.Y != 0 || mouseState.Z != 0) {
					foreach (MouseObject button in mouseMoveButActions.Keys) {
						if (mouseState.IsPressed((int)button)) {
							mouseMoveButActions[button](mouseState.X, mouseState.Y, mouseState.Z);
						}
					}
				}
			}
			// Do not find state if mousestate does not change between
			// Frames, just call action methodes with current state if
			// mousemove happened:
			if (mouseMove != null) {
				if (mouseState.X != 0 || mouseState.Y != 0 || mouseState.Z != 0) {
					mouseMove(mouseState.X, mouseState.Y, mouseState.Z);
				}
			}
			// Remember old states
			oldMouseState = mouseState;
		}

		#endregion

		#region Private help methods

		/// <summary>
		/// Maps an axis of DirectInput's default range 0..65535 to -1..1.
		/// </summary>
		private static float Axis(int value) {
			return (value - 32767.5f) / 32767.5f;
		}
		
		/// <summary>
		/// Test, if given key was PRESSED. A key will only be considered
		/// as pressed, if its been pressed directly in the last frame, not
		/// just if is pressed in the current one.
		/// </summary>
		/// <param name="theKey">The key.</param>
		/// <returns></returns>
		private bool KeypressTest(Key theKey) {
			// if a key is newly pressed, return true:
			if (keyState.IsPressed(theKey) && oldKeyState.IsReleased(theKey))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Test, if given mouse button was pressed.
		/// </summary>
		/// <param name="button">The button.</param>
		/// <returns></returns>
		private bool MousepressTest(MouseObject button) {
			// if a key is newly pressed, return true:
			if (mouseState.IsPressed((int)button) && oldMouseState.IsReleased((int)button))
				return true;
			else
				return false;
		}

		#endregion

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		public void Dispose() {
			// Unregister all actions.
			if (keyClickActions != null) keyClickActions.Clear();
			if (keyIsPressedActions != null) keyIsPressedActions.Clear();
			if (keyIsReleasedActions != null) keyIsReleasedActions.Clear();
			if (mouseClickActions != null) mouseClickActions.Clear();
			if (mouseIsPressedActions != null) mouseIsPressedActions.Clear();
			if (mouseIsReleasedActions != null) mouseIsReleasedActions.Clear();
			if (mouseMoveKeyActions != null) mouseMoveKeyActions.Clear();
			if (mouseMoveButActions != null) mouseMoveButActions.Clear();
			
			keyClickActions = null;
			keyIsPressedActions = null;
			keyIsReleasedActions = null;
			mouseClickActions = null;
			mouseIsPressedActions = null;
			mouseIsReleasedActions = null;
			mouseMoveKeyActions = null;
			mouseMoveButActions = null;
            mouseMove = null;
			// Release all inputdevices:
			if (dinput != null && ! dinput.Disposed) {
				dinput.Dispose();
				dinput = null;
			}
			if (mouse != null && ! mouse.Disposed) {
				mouse.Dispose();
				mouse = null;
			}
			if (keyboard != null && ! keyboard.Disposed) {
				keyboard.Dispose();
				keyboard = null;
			}
			if (joystick != null && ! joystick.Disposed) {
				joystick.Dispose();
				joystick = null;
			}
		}
	}
}
