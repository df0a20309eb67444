// The namespace Assets._Tools, which Assets/_Network/Sender/BasicEntity/MoverSender.cs imports. That file uses no type from it, so it holds none.
namespace Assets._Tools
{
}
