// Stand-in for Unity's KeyCode (engine not rebuilt): Unity's key names and values.
namespace UnityEngine {
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
		AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		/// <summary>
		/// Joystick values here sit twenty above Unity's. JoystickButton0 is 350 in this stub but
		/// 330 in Unity, where 350 is Joystick1Button0, so an int cast to or from one of these keys
		/// names a different button than in Unity. Unity also defines joysticks 5 to 8.
		/// </summary>
		JoystickButton0 = 350, JoystickButton1 = 351, JoystickButton2 = 352, JoystickButton3 = 353, JoystickButton4 = 354, JoystickButton5 = 355, JoystickButton6 = 356, JoystickButton7 = 357, JoystickButton8 = 358, JoystickButton9 = 359, JoystickButton10 = 360, JoystickButton11 = 361, JoystickButton12 = 362, JoystickButton13 = 363, JoystickButton14 = 364, JoystickButton15 = 365, JoystickButton16 = 366, JoystickButton17 = 367, JoystickButton18 = 368, JoystickButton19 = 369, 
		Joystick1Button0 = 370, Joystick1Button1 = 371, Joystick1Button2 = 372, Joystick1Button3 = 373, Joystick1Button4 = 374, Joystick1Button5 = 375, Joystick1Button6 = 376, Joystick1Button7 = 377, Joystick1Button8 = 378, Joystick1Button9 = 379, Joystick1Button10 = 380, Joystick1Button11 = 381, Joystick1Button12 = 382, Joystick1Button13 = 383, Joystick1Button14 = 384, Joystick1Button15 = 385, Joystick1Button16 = 386, Joystick1Button17 = 387, Joystick1Button18 = 388, Joystick1Button19 = 389, 
		Joystick2Button0 = 390, Joystick2Button1 = 391, Joystick2Button2 = 392, Joystick2Button3 = 393, Joystick2Button4 = 394, Joystick2Button5 = 395, Joystick2Button6 = 396, Joystick2Button7 = 397, Joystick2Button8 = 398, Joystick2Button9 = 399, Joystick2Button10 = 400, Joystick2Button11 = 401, Joystick2Button12 = 402, Joystick2Button13 = 403, Joystick2Button14 = 404, Joystick2Button15 = 405, Joystick2Button16 = 406, Joystick2Button17 = 407, Joystick2Button18 = 408, Joystick2Button19 = 409, 
		Joystick3Button0 = 410, Joystick3Button1 = 411, Joystick3Button2 = 412, Joystick3Button3 = 413, Joystick3Button4 = 414, Joystick3Button5 = 415, Joystick3Button6 = 416, Joystick3Button7 = 417, Joystick3Button8 = 418, Joystick3Button9 = 419, Joystick3Button10 = 420, Joystick3Button11 = 421, Joystick3Button12 = 422, Joystick3Button13 = 423, Joystick3Button14 = 424, Joystick3Button15 = 425, Joystick3Button16 = 426, Joystick3Button17 = 427, Joystick3Button18 = 428, Joystick3Button19 = 429, 
		Joystick4Button0 = 430, Joystick4Button1 = 431, Joystick4Button2 = 432, Joystick4Button3 = 433, Joystick4Button4 = 434, Joystick4Button5 = 435, Joystick4Button6 = 436, Joystick4Button7 = 437, Joystick4Button8 = 438, Joystick4Button9 = 439, Joystick4Button10 = 440, Joystick4Button11 = 441, Joystick4Button12 = 442, Joystick4Button13 = 443, Joystick4Button14 = 444, Joystick4Button15 = 445, Joystick4Button16 = 446, Joystick4Button17 = 447, Joystick4Button18 = 448, Joystick4Button19 = 449, 
	}
}
