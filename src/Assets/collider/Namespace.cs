// The namespace Assets.collider, which Assets/_Network/DataSerializer/Tower/TowerSerializer.cs imports. That file uses no type from it, so it holds none.
namespace Assets.collider
{
}
