// Stand-in for the dfTabular namespace that the game imports (a Daikon Forge add-on); nothing of
// it is called, so it holds only a marker type.
namespace dfTabular
{
    public static class dfTabularNamespace
    {
    }
}
