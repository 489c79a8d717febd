// Imported by PlayerConfigWindow and PlayerRespawnHandler; nothing in it is used.
namespace Members
{
}
