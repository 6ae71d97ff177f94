/// <summary>
/// An enemy type that adds nothing and inherits everything from EnemyScript.
/// </summary>
public class Zerg : EnemyScript
{
}
