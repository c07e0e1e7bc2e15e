// Stand-in for the maker's Indigo.Framework.Xna (not available), written for this project:
// a region of a texture, its draw call, the mouse buttons and the typed-text buffer.
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Indigo.Framework.Xna
{
    public class SourceTexture
    {
        public SourceTexture(Texture2D texture)
            : this(texture, texture.Bounds)
        {
        }

        public SourceTexture(SourceTexture source, Rectangle rectangle)
            : this(source.Texture, new Rectangle(source.Rectangle.X + rectangle.X, source.Rectangle.Y + rectangle.Y, rectangle.Width, rectangle.Height))
        {
        }

        SourceTexture(Texture2D texture, Rectangle rectangle)
        {
            Texture = texture;
            Rectangle = rectangle;
        }

        public Texture2D Texture { get; private set; }

        public Rectangle Rectangle { get; private set; }

        public int Width
        {
            get { return Rectangle.Width; }
        }

        public int Height
        {
            get { return Rectangle.Height; }
        }
    }

    public static class SpriteBatchExtensions
    {
        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Rectangle source = texture.Rectangle;

            if (sourceRectangle.HasValue)
            {
                source = new Rectangle(source.X + sourceRectangle.Value.X, source.Y + sourceRectangle.Value.Y, sourceRectangle.Value.Width, sourceRectangle.Value.Height);
            }

            batch.Draw(texture.Texture, position, source, color, rotation, origin, scale, effects, layerDepth);
        }
    }
}

namespace Indigo.Framework.Xna.Input
{
    public enum MouseButton
    {
        LEFT,
        RIGHT,
        MIDDLE
    }

    public class TextInput
    {
        StringBuilder FBuffer = new StringBuilder();

        public TextInput(GameWindow window)
        {
            window.TextInput += (sender, e) => FBuffer.Append(e.Character);
        }

        public string Buffer
        {
            get { return FBuffer.ToString(); }
        }

        public void ClearBuffer()
        {
            FBuffer.Clear();
        }
    }
}
