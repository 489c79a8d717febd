/// <summary>
/// The cannon projectiles (banana, shiny banana, pineapple shot, plum shot) and the enemies' bananas;
/// they differ only in their prefab values. Gorillas bounce these back (Gorilla.ApplyHostileForce).
/// </summary>
public class BananaBullet : Bullet
{
}
