namespace DungeonProcGen.Generate
{
	// Room template (declared by DungeonMapGenerator, not used yet)
	class RoomTemplate
	{
	}
}
