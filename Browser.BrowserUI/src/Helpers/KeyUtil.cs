using System;
using System.Windows.Input;

namespace Browser.BrowserUI.Helpers
{
    public class KeyUtil
    {
        /// <summary>
        /// Maps a WPF Key to a character using US-layout symbols and fills keyProp in place.
        /// Modifier state is read live from Keyboard, not derived from key.
        /// </summary>
        public static void KeyToChar(Key key, ref KeyProp keyProp, bool downCap = false, bool downShift = false)
        {
            // capsLockOn follows the Caps Lock toggle state, so caps is Caps Lock xor isShift unless
            // downCap is passed.
            bool capsLockOn = Keyboard.IsKeyToggled(Key.CapsLock);
            bool caps;

            keyProp.key = key;

            //检查alt 和ctrl  
            keyProp.alt = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
            keyProp.ctrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            keyProp.shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            // Alt or Ctrl marks the key as unprintable (type 1), but the switch below still fills
            // character for listed keys.
            if (keyProp.alt || keyProp.ctrl)
            {
                keyProp.printable = false;
                keyProp.type = 1;
            }
            else
            {
                keyProp.printable = true;
                keyProp.type = 0;
            }

            // downShift and downCap can only force Shift or upper case on. Passing false falls
            // back to the live Shift state.
            bool isShift = (downShift ? downShift : keyProp.shift);
            caps = (downCap ? downCap : ((capsLockOn && !isShift) || (!capsLockOn && isShift)));

            switch (key)
            {
                case Key.Return: keyProp.character = '\n'; break;
                case Key.A: keyProp.character = (caps ? 'A' : 'a'); break;
                case Key.B: keyProp.character = (caps ? 'B' : 'b'); break;
                case Key.C: keyProp.character = (caps ? 'C' : 'c'); break;
                case Key.D: keyProp.character = (caps ? 'D' : 'd'); break;
                case Key.E: keyProp.character = (caps ? 'E' : 'e'); break;
                case Key.F: keyProp.character = (caps ? 'F' : 'f'); break;
                case Key.G: keyProp.character = (caps ? 'G' : 'g'); break;
                case Key.H: keyProp.character = (caps ? 'H' : 'h'); break;
                case Key.I: keyProp.character = (caps ? 'I' : 'i'); break;
                case Key.J: keyProp.character = (caps ? 'J' : 'j'); break;
                case Key.K: keyProp.character = (caps ? 'K' : 'k'); break;
                case Key.L: keyProp.character = (caps ? 'L' : 'l'); break;
                case Key.M: keyProp.character = (caps ? 'M' : 'm'); break;
                case Key.N: keyProp.character = (caps ? 'N' : 'n'); break;
                case Key.O: keyProp.character = (caps ? 'O' : 'o'); break;
                case Key.P: keyProp.character = (caps ? 'P' : 'p'); break;
                case Key.Q: keyProp.character = (caps ? 'Q' : 'q'); break;
                case Key.R: keyProp.character = (caps ? 'R' : 'r'); break;
                case Key.S: keyProp.character = (caps ? 'S' : 's'); break;
                case Key.T: keyProp.character = (caps ? 'T' : 't'); break;
                case Key.U: keyProp.character = (caps ? 'U' : 'u'); break;
                case Key.V: keyProp.character = (caps ? 'V' : 'v'); break;
                case Key.W: keyProp.character = (caps ? 'W' : 'w'); break;
                case Key.X: keyProp.character = (caps ? 'X' : 'x'); break;
                case Key.Y: keyProp.character = (caps ? 'Y' : 'y'); break;
                case Key.Z: keyProp.character = (caps ? 'Z' : 'z'); break;
                // The digit row and punctuation follow Shift only, so downCap alone gives '1', not
                // '!'.
                case Key.D0: keyProp.character = (isShift ? ')' : '0'); break;
                case Key.D1: keyProp.character = (isShift ? '!' : '1'); break;
                case Key.D2: keyProp.character = (isShift ? '@' : '2'); break;
                case Key.D3: keyProp.character = (isShift ? '#' : '3'); break;
                case Key.D4: keyProp.character = (isShift ? '$' : '4'); break;
                case Key.D5: keyProp.character = (isShift ? '%' : '5'); break;
                case Key.D6: keyProp.character = (isShift ? '^' : '6'); break;
                case Key.D7: keyProp.character = (isShift ? '&' : '7'); break;
                case Key.D8: keyProp.character = (isShift ? '*' : '8'); break;
                case Key.D9: keyProp.character = (isShift ? '(' : '9'); break;
                case Key.OemPlus: keyProp.character = (isShift ? '+' : '='); break;
                case Key.OemMinus: keyProp.character = (isShift ? '_' : '-'); break;
                case Key.Oem2: keyProp.character = (isShift ? '?' : '/'); break;
                case Key.OemComma: keyProp.character = (isShift ? '<' : ','); break;
                case Key.OemPeriod: keyProp.character = (isShift ? '>' : '.'); break;
                case Key.Oem4: keyProp.character = (isShift ? '{' : '['); break;
                case Key.Oem7: keyProp.character = (isShift ? '"' : '\''); break;
                case Key.Oem1: keyProp.character = (isShift ? ':' : ';'); break;
                case Key.Oem3: keyProp.character = (isShift ? '~' : '`'); break;
                case Key.Oem5: keyProp.character = (isShift ? '|' : '\\'); break;
                case Key.Oem6: keyProp.character = (isShift ? '}' : ']'); break;
                case Key.Tab: keyProp.character = '\t'; break;
                case Key.Space: keyProp.character = ' '; break;

                // Numpad keys ignore Shift and caps, and Num Lock is not checked, so they always
                // give digits or operators.
                case Key.NumPad0: keyProp.character = '0'; break;
                case Key.NumPad1: keyProp.character = '1'; break;
                case Key.NumPad2: keyProp.character = '2'; break;
                case Key.NumPad3: keyProp.character = '3'; break;
                case Key.NumPad4: keyProp.character = '4'; break;
                case Key.NumPad5: keyProp.character = '5'; break;
                case Key.NumPad6: keyProp.character = '6'; break;
                case Key.NumPad7: keyProp.character = '7'; break;
                case Key.NumPad8: keyProp.character = '8'; break;
                case Key.NumPad9: keyProp.character = '9'; break;
                case Key.Subtract: keyProp.character = '-'; break;
                case Key.Add: keyProp.character = '+'; break;
                case Key.Decimal: keyProp.character = '.'; break;
                case Key.Divide: keyProp.character = '/'; break;
                case Key.Multiply: keyProp.character = '*'; break;
                // Any unlisted key, such as arrows, function keys or Back, gives '\0',
                // unprintable, type 1, whatever the modifiers are.
                default:
                    keyProp.type = 1;
                    keyProp.printable = false;
                    keyProp.character = '\0';
                    break;
            }
        }
        /// <summary>
        /// Result holder for KeyToChar. s is never set there.
        /// </summary>
        public class KeyProp
        {
            //按键
            public Key key;

            //是否为可打印字符 
            public bool printable;

            //是的话，是什么字母 
            public char character;

            //是否按下shift
            public bool shift;
            //是否按下ctrl
            public bool ctrl;
            //是否按下alt
            public bool alt;
            //类型：0可打印，1不可打印
            public int type;
            public string s;
        }
    }
}
