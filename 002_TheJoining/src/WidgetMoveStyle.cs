/*
 * Widget move styles; RECTANGLE and RECTANGLEX share value 0 and compare equal.
 */
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LudumDare.Client
{
    public enum WidgetMoveStyle
    {
        RECTANGLE = 0,
        RECTANGLEX = 0,
        RECTANGLEY = 1,
        LINEAR = 2
    }
}
