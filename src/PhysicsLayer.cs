// Collision layers of the level and the actors (ground and walls on 8, the player on 10).
public enum PhysicsLayer
{
	Ground = 8,
	Player = 10
}
