/*
 * Gives an animated object a hand-kept collision Rect and a Dead flag; after Kill clears it,
 * Update stops animating it.
 */
using CGE;

namespace ThePits
{
    public class GameObject : AnimatedObject
    {
        public Rect Rect;
        public string Name;

        public bool Dead = false;

        public override void Update(float deltaTime)
        {
            if(!Dead)
                base.Update(deltaTime);
        }

        public void Kill()
        {
            ClearObject();
            Dead = true;
        }
    }
}
