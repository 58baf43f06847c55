// Stand-in for the MagicaCloth2 asset's colliders: the base type the cloth's collider list holds, and one
// concrete collider to put on objects.
namespace MagicaCloth2
{
    public abstract class ColliderComponent : ClothBehaviour
    {
    }

    public class ClothSphereCollider : ColliderComponent
    {
    }
}
