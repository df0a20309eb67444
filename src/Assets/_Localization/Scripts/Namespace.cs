// The namespace Assets._Localization.Scripts, which Assets/_Network/Room.cs imports. That file uses no type from it, so it holds none.
namespace Assets._Localization.Scripts
{
}
