/*
 * Mirror network message struct whose only payload is a player name.
 */
using Mirror;

namespace Cyvavik.Game.Arkanoid
{
	public struct PosMessage : NetworkMessage
	{
		public string PlayerName;
	}
}
