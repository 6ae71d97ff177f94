/// <summary>
/// A spawner type that adds nothing and inherits everything from CreateEnemy.
/// </summary>
public class ZergSpawn : CreateEnemy
{
}
