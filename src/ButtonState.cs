/*
 * Names the four visual states a button can be drawn in.
 */
using System.Windows.Forms;

namespace Cartographer {
	public enum ButtonState {
		Normal,
		Over,
		Pressed,
		Disabled
	}
}
