// Stand-in for the replay-recording plug-in: src/Replays.cs names this namespace and calls
// nothing in it, so it is empty.
namespace ReplaysApi
{
}
