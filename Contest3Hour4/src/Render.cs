using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Contest3Hour4
{
    class Render
    {
        // windows form where graphics are being drawn
        private Form window;

        // rendering device
        private Device device;

        // background color of scene
        private Color background = Color.Black;

        // Sprite object for rendering 2d images
        private Sprite sprite;

        // frame rate variables
        private TickTimer frameTimer = new TickTimer();
        private double frameRate;
        private long frameCount;
        private long frameAveragingPeriod = 500;        // ms between update

        public Color Background
        {
            get { return background; }
            set { background = value; }
        }

        public double FrameRate
        {
            get { return frameRate; }
        }

        public long FrameAveragingPeriod
        {
            get { return frameAveragingPeriod; }
            // Values of zero or below are ignored, which keeps the rate from being recomputed on
            // every frame.
            set
            {
                // only change if not set to zero
                if (value > 0)
                    frameAveragingPeriod = value;
            }
        }

        public Device Device
        {
            get
            {
                return device;
            }
        }

        // This is a destructor.  It is called when this reference
        // is destroyed.  This can be useful to free resources, but
        // you cannot control when and if it ever gets called.
        // It's a sloppy way to clean up if you don't do it carefully.
        ~Render()
        {
            // This runs on the finalizer thread at an unknown time, possibly after the device is
            // gone, or with no sprite if the constructor threw.
            if (sprite != null)
                sprite.Dispose();
        }

        // window is the form we are drawing in
        public Render(Form form)
        {
            // save form 
            window = form;

            // make presentation parameters
            PresentParameters presentParams = new PresentParameters();
            presentParams.Windowed = true;
            presentParams.SwapEffect = SwapEffect.Discard;
            presentParams.AutoDepthStencilFormat = DepthFormat.D16;
            presentParams.EnableAutoDepthStencil = true;
            // Immediate presents without waiting for vertical sync, so the measured frame rate is
            // not capped at the refresh rate.
            presentParams.PresentationInterval = PresentInterval.Immediate;

            // create the render device
            int adapterOrdinal = Manager.Adapters.Default.Adapter;
            Caps caps = Manager.GetDeviceCaps(adapterOrdinal, DeviceType.Hardware);

            // determine wheter to create hardware or software vertex processing
            CreateFlags flags;
            if (caps.DeviceCaps.SupportsHardwareTransformAndLight)
                flags = CreateFlags.HardwareVertexProcessing;
            else
                flags = CreateFlags.SoftwareVertexProcessing;

            // determine if should create a pure device
            if (caps.DeviceCaps.SupportsPureDevice)
                flags = flags | CreateFlags.PureDevice;

            // create default device on main video card
            device = new Device(
                adapterOrdinal,
                DeviceType.Hardware,
                window,
                flags,
                presentParams);

            // set render state
            device.RenderState.AlphaBlendEnable = true;     // enable alpha channel
            device.SetSamplerState(0, SamplerStageStates.MinFilter, (int)TextureFilter.Linear);     // antialiasing
            device.SetSamplerState(0, SamplerStageStates.MagFilter, (int)TextureFilter.Linear);     // antialiasing
            device.SetSamplerState(0, SamplerStageStates.MipFilter, (int)TextureFilter.Linear);     // antialiasing
            device.RenderState.Lighting = false;        // not using lighting

            // set camera
            float w = window.Size.Width;
            float h = window.Size.Height;
            float x = w / 2.0f;
            float y = h / 2.0f;
            Vector3 cameraFrom = new Vector3(x, y, -5.0f);
            Vector3 cameraTowards = new Vector3(x, y, 0.0f);
            // The camera is centred on the middle of the window and looks along +Z, so world units
            // line up with window pixels.
            device.Transform.View = Matrix.LookAtLH(cameraFrom, cameraTowards, new Vector3(0, 1, 0));
            // The orthographic view is the size of the window, so one world unit is one pixel. The
            // near and far planes, 1 and 10, contain the camera's distance of 5 from z = 0.
            device.Transform.Projection = Matrix.OrthoLH(w, h, 1.0f, 10.0f);

            // create sprite
            sprite = new Sprite(Device);
        }

        /// <summary>
        /// Must be paired with EndFrame. Draw calls only work between the two, while the sprite is
        /// begun.
        /// </summary>
        public void BeginFrame()
        {
            // called at the beginning of each frame to start drawing
            device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, background, 1.0f, 0);

            // begin drawing scene
            device.BeginScene();

            // begin sprite
            sprite.Begin(SpriteFlags.AlphaBlend);
        }

        /// <summary>
        /// Ends the sprite, then the scene, then presents, in that order, and counts the frame
        /// toward the frame rate.
        /// </summary>
        public void EndFrame()
        {
            // end sprite
            sprite.End();

            // end scene
            device.EndScene();

            // display what we have drawn
            device.Present();

            // determine frame rate
            frameCount++;
            // The rate is only recomputed once per averaging period, so FrameRate reads 0 until
            // the first period has passed.
            if (frameTimer.Elapsed >= FrameAveragingPeriod)
            {
                // calculated frame rate (FPS = frameCount / time) -- note that elapsed is in milliseconds so must be converted
                frameRate = ((double)frameCount / (double)frameTimer.Elapsed) * 1000.0;

                // reset timer
                frameCount = 0;
                frameTimer.Mark();
            }
        }

        public void Draw(Texture texture, int x, int y, int alpha)
        {
            // change position into Point
            Point position = new Point(x, y);

            // draw image
            sprite.Draw2D(texture, new Point(0, 0), 0, position, Color.FromArgb(alpha, 255, 255, 255));
        }

        public void Draw(Texture texture, int x, int y)
        {
            Draw(texture, x, y, 255);
        }

        public void Draw(TextureObject texture, int x, int y, int alpha)
        {
            // change position into Point
            Point position = new Point(x, y);

            // draw image
            sprite.Draw2D(texture.Texture, new Point(0, 0), 0, position, Color.FromArgb(alpha, 255, 255, 255));
        }

        public void Draw(TextureObject texture, int x, int y)
        {
            // Passes the inner texture on to the overload that takes a Texture and an alpha value.
            Draw(texture.Texture, x, y, 255);
        }

        // Load a bitmap from its name and return the texture.
        // Mask colors allow for color-key  style transparency.
        // Examples:  Color.Magenta or Color.White (Color.FromArgb(0xFFFFFF))
        // maskColor as 0xAARRGGBB
        public TextureObject LoadTexture(string filename, int maskColor)
        {
            // Any failure to read the image returns a 32x32 violet texture with a red X instead of
            // throwing, so missing art stays visible.
            try
            {
                // get information so can create texture same size as image
                ImageInformation info = TextureLoader.ImageInformationFromFile(filename);

                // create texture
                Texture texture = TextureLoader.FromFile(
                    Device,             // device
                    filename,           // filename
                    0,                  // width override
                    0,                  // height override
                    0,                  // mip levels
                    0,                  // usage
                    Format.A8R8G8B8,    // texture format 
                    Pool.Managed,       // texture pool 
                    Filter.None,        // filter options 
                    Filter.None,        // mip filter options
                    maskColor);

                // The size comes from the file, not from the created texture, which may be rounded
                // up in size.
                return new TextureObject(texture, info.Width, info.Height);
            }
            catch
            {
                // unable to open file, so return a default pattern

                // create image
                Bitmap bitmap = new Bitmap(32, 32);
                for (int i = 0; i < bitmap.Width; i++)
                {
                    // The bitmap is square, so using Width for both loops covers every pixel.
                    for (int j = 0; j < bitmap.Width; j++)
                    {
                        bitmap.SetPixel(i, j, Color.Violet);
                    }
                }

                // draw X in red
                for (int i = 0; i < bitmap.Width; i++)
                {
                    bitmap.SetPixel(i, i, Color.Red);
                    // Draws the anti-diagonal, mirrored across the width.
                    bitmap.SetPixel(bitmap.Width - i - 1, i, Color.Red);
                }

                // create texture from it
                Texture texture = new Texture(Device, bitmap, 0, Pool.Managed);

                // the texture holds its own copy, so the bitmap is freed
                TextureObject textureObject = new TextureObject(texture, bitmap.Width, bitmap.Height);
                bitmap.Dispose();
                return textureObject;
            }
        }

        /// <summary>
        /// The default mask 0x01000000 has alpha 1 and RGB 0, so it only matches pixels with
        /// exactly that ARGB value. Loaded images therefore usually get no colour-key transparency.
        /// </summary>
        public TextureObject LoadTexture(string filename)
        {
            // default mask
            return LoadTexture(filename, 0x01000000);
        }

    }
}
