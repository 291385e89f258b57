/*
 * Maps the project's physics layer numbers to one-bit masks for Physics2D queries; Floor, which is
 * 9, gives 1 << 9 = 512.
 */
namespace MelbeFen.Collision
{
    class Layer
    {
        public static int GetLayerMask(LayerId layer)
        {
            return 1 << (int)layer;
        }

        public enum LayerId
        {
            Character = 8,
            Floor = 9,
            Particle = 10,
        }
    }
}
