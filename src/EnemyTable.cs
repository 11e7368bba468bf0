/*
 * Compile-time tuning constants for enemies, grouped by stat with one value per kind (small, big,
 * flying), plus a lava ball health and flying-movement values. There is no state or behavior, so
 * other code reads the numbers directly, and because they are const they are copied into callers
 * when those are compiled.
 */
using UnityEngine;

public class EnemyTable{

    //MAX HEALTH
    public const float MAXHEALTH_SMALL_ENEMY = 50;
    public const float MAXHEALTH_BIG_ENEMY = 100;
    public const float MAXHEALTH_FLYING_ENEMY = 50;
	public const float MAXHEALTH_LAVA_BALL = 300;
    //SPEED
    public const float SPEED_SMALL_ENEMY = 8;
    public const float SPEED_BIG_ENEMY = 5;
    public const float SPEED_FLYING_ENEMY = 5;

    /// <summary>
    /// Rage speeds are each higher than the matching normal speed: small goes from 8 to 12, big
    /// from 5 to 7, flying from 5 to 6.
    /// </summary>
    public const float RAGE_SPEED_SMALL_ENEMY = 12;
    public const float RAGE_SPEED_BIG_ENEMY = 7;
    public const float RAGE_SPEED_FLYING_ENEMY = 6;
    
    public const float DAMAGE_ANIMATION_TIMEOUT_SMALL_ENEMY = 0.2f;
    public const float DAMAGE_ANIMATION_TIMEOUT_BIG_ENEMY = 0.2f;
    public const float DAMAGE_ANIMATION_TIMEOUT_FLYING_ENEMY = 0.1f;

    public const float DIRECTION_CHANGE_TIMEOUT_SMALL_ENEMY = 0.1f;
    public const float DIRECTION_CHANGE_TIMEOUT_BIG_ENEMY = 0.1f;
    public const float DIRECTION_CHANGE_TIMEOUT_FLYING_ENEMY = 0.1f;

    public const float GRAVITY_SMALL_ENEMY = 30;
    public const float GRAVITY_BIG_ENEMY = 30;
    public const float GRAVITY_FLYING_ENEMY = 30;

    public const float EARTH_SHAKE_SMALL_ENEMY = 0f;
    public const float EARTH_SHAKE_BIG_ENEMY = 0.1f;
    public const float EARTH_SHAKE_FLYING_ENEMY = 0f;

	public const float FLYING_SIN_MOVE_AMPLITUDE = 0.5f;
	public const float FLYING_SIN_MOVE_PULSATION = 3;
	public const float FLYING_FOLLOW_ELEMENT_MAX = 0.5f;
    
    public const float SPEAKING_TIMEOUT_SMALL_ENEMY = 3f;
    public const float SPEAKING_TIMEOUT_BIG_ENEMY = 4f;
    public const float SPEAKING_TIMEOUT_FLYING_ENEMY = 5f;
}
