/*
 * Signals an attempt to add a widget to a GUI while it already belongs to a different GUI.
 */
namespace LudumDare.Client {
	public class InvalidGuiManagerException : Indigo.Framework.CustomException {
		public InvalidGuiManagerException(Widget widget, GUI gui)
			: base(string.Format("Gui manager on widget '{0}' was not null, but also not equal to '{1}'. Was '{2}' instead.", widget.ToString(), gui.ToString(), widget.GuiManager.ToString())) {
		}
	}
}
