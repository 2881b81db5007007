/*
 * Bundles a Direct3D texture with a width and height, which Render.LoadTexture fills from the
 * image file size or from its 32x32 fallback bitmap.
 */
using Microsoft.DirectX.Direct3D;

namespace Contest3Hour4
{
    // Simple class for holding Texture Information
    class TextureObject
    {
        private Texture texture;
        private int width;
        private int height;

        /// <summary>
        /// Stores the arguments as given; nothing checks them against the texture.
        /// </summary>
        public TextureObject(Texture texture, int width, int height)
        {
            this.texture = texture;
            this.width = width;
            this.height = height;
        }

        // Accessor members for texture information
        public Texture Texture
        {
            get { return texture; }
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }
    }
}
