// The namespace Assets._Tween.Core, which Assets/_Network/BaseEntityPath.cs imports. That file uses no type from it, so it holds none.
namespace Assets._Tween.Core
{
}
