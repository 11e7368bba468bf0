/*
 * Per-weapon tuning values grouped by stat (damage, speed, reload, firing mode, camera shake,
 * pushback, recoil), followed by weapon-specific extras and an AttackInfo struct that bundles one
 * hit's data. Most values are const and compiled into callers. The static fields instead hold one
 * shared copy that code can change at runtime, and such changes last for the whole process. Values
 * are looked up by name, except PUSHBACK and the yeti arrays, which are read by index.
 */
using UnityEngine;
public class WeaponTable{

    public const float DAMAGE_DOUBLE_ARROW = 50;
    public const float DAMAGE_MINE = 200;
    public const float DAMAGE_KATANA = 50;
    public const float DAMAGE_NUKE = 200;
    public const float DAMAGE_YETI = 25;

    /// <summary>
    /// Static rather than const, so this damage can be altered while running, unlike the other
    /// damage values.
    /// </summary>
    public static float DAMAGE_PUMPKIN = 50;
    //SPEED
    public const float SPEED_DOUBLE_ARROW = 30;
    public const float SPEED_BLACK_HOLE = 40;
    public const float SPEED_FLAME_THROWER = 15;
    public const float SPEED_MINE = 0f; //mine speed is zero becasue it is static

    public const float SPEED_BOOMERANG = 25;

    public const float SPEED_LASER = 100;
    public const float SPEED_EGG = 20;
    public const float SPEED_MINIGUN = 20;
    public const float SPEED_CATANA = 20;
    public const float SPEED_NUKE = 10;
    public const float SPEED_PUMPKIN = 13;

	//RELOAD
    public const float RELOAD_ARROW = 0.2f;
    public const float RELOAD_DOUBLE_ARROW = 0.1f;
    public const float RELOAD_SHOTGUN = 0.8f;
    public const float RELOAD_BLACK_HOLE = 0.7f;
    public const float RELOAD_MAGE_ELECTRICITY = 0.1f;
    /// <summary>
    /// A reload of zero here and for zombie puke matches both weapons being marked automatic below.
    /// </summary>
    public const float RELOAD_FLAME_THROWER = 0;
    public static float RELOAD_MINE = 1;
    public const float RELOAD_LASER = 1.5f;
    public const float RELOAD_EGG = 1;
    public const float RELOAD_ZOMBIE_PUKE = 0f;
    public const float RELOAD_SHURIKEN = 0.8f;
    public const float RELOAD_NUKE = 2;
    public const float RELOAD_PUMPKIN = 0.5f;
	public const float RELOAD_PANDA = 1f;
	public const float RELOAD_SNOWMAN = 0.8f;

	//AUTOMATIC
    public const bool AUTOMATIC_ARROW = false;
    public const bool AUTOMATIC_DOUBLE_ARROW = false;
    public const bool AUTOMATIC_SHOTGUN = false;
    public const bool AUTOMATIC_BLACK_HOLE = false;
    public const bool AUTOMATIC_MACHINE_ARROW = true;
    public const bool AUTOMATIC_FLAME_THROWER = true;
    public const bool AUTOMATIC_MINE = false;
    public const bool AUTOMATIC_BOOMERANG = false;
    public const bool AUTOMATIC_LASER = false;
    public const bool AUTOMATIC_EGG = false;
    public const bool AUTOMATIC_ZOMBIE_PUKE = true;
    public const bool AUTOMATIC_CATANA = false;
    public const bool AUTOMATIC_SHURIKEN = false;
    public const bool AUTOMATIC_NUKE = false;
    public const bool AUTOMATIC_PUMPKIN = false;
    public const bool AUTOMATIC_PANDA = false;
    public const bool AUTOMATIC_SNOWMAN = false;

    //CAMERA SHAKE
    public const float CAMERASHAKE_ARROW = 0;
    public const float CAMERASHAKE_DOUBLE_ARROW = 0;
    public const float CAMERASHAKE_SHOTGUN = 1.5f;
    public const float CAMERASHAKE_BLACK_HOLE = 1;
    public const float CAMERASHAKE_MACHINE_ARROW = 1;
    public const float CAMERASHAKE_FLAME_THROWER = 0;
    public const float CAMERASHAKE_MINE = 0;
    public const float CAMERASHAKE_BOOMERANG = 0;
    public const float CAMERASHAKE_LASER = 0;
    public const float CAMERASHAKE_EGG = 0;
    public const float CAMERASHAKE_ZOMBIE_PUKE = 1.5f;
    public const float CAMERASHAKE_CATANA = 1;
    public const float CAMERASHAKE_SHURIKEN = 1;
    public const float CAMERASHAKE_NUKE = 3;
    public const float CAMERASHAKE_PUMPKIN = 0;
	public const float CAMERASHAKE_PANDA = 0.4f;
	public const float CAMERASHAKE_SNOWMAN = 0;

	/// <summary>
	/// Twenty-one unnamed entries, each found only by its position, so inserting or reordering an
	/// element shifts the meaning of every later one.
	/// </summary>
	public static float[] PUSHBACK = new float[]{6.5f, 10, 5f, 5f, 10f, 5f, 1f, 5f, 5f, 2f, 30f, 5f, 5f, 10,50f, 15, 0, 8, 0, 0, 0};

    //RECOIL
    public const float RECOIL_ARROW = 0;
    public const float RECOIL_DOUBLE_ARROW = 0;
    public const float RECOIL_SHOTGUN = 20;
    public const float RECOIL_BLACK_HOLE = 0;
    public const float RECOIL_MACHINE_ARROW = 3;
    public const float RECOIL_FLAME_THROWER = 0;
    public const float RECOIL_MINE = 0;
    public const float RECOIL_BOOMERANG = 0;
    public const float RECOIL_LASER = 5;
    public const float RECOIL_EGG = 0;
    public const float RECOIL_ZOMBIE_PUKE = 4.0f;
    public const float RECOIL_CATANA = 0;
    public const float RECOIL_SHURIKEN = 5.0f;
    public const float RECOIL_NUKE = 0;
    public const float RECOIL_PUMPKIN = 0;
    public const float RECOIL_PANDA = 0;
	public const float RECOIL_SNOWMAN = 5.0f;

    //SIZE
    public const float SIZE_SHOTGUN_PARTICLE = 0.3f;
    public const float GROW_SPEED_BLACK_HOLE = 0.3f;
    public const float BANANA_STUN_PERIOD = 2;
    public const float BANANA_TRAIL_LENGTH_L2 = 0.12f;
    /// <summary>
    /// Vector3 is a struct held in a static field, so writing a component such as EGG_THROW_FORCE.x
    /// changes the one shared value for every reader.
    /// </summary>
    public static Vector3 EGG_THROW_FORCE = new Vector3(4,2.5f,0);
    public const float YOFFSET_MACHINE_ARROW = 0.3f;

    //MINE
    public const float GRAVITY_MINE = 15;
    public const float ACTIVATE_TIMEOUT_MINE = 1;
    public const float ACTIVATE_CAMERASHAKE_MINE = 2;

    //LASER
    public const float ACTIVATE_TIMEOUT_LASER = 1;
    public const float ACTIVATE_CAMERASHAKE_LASER = 1;
    public const float ACTIVATE_TIMEOUT_DISTANCE_LASER = 1.5f;
    public const float LINE_WIDTH_LASER = 0.3f;
    public const float ACTIVE_TIME_LASER = 0.1f;

    //EGG
    public const float ACTIVATE_TIMEOUT_EGG = 1;
    public const float ACTIVATE_CAMERASHAKE_EGG = 2;
    public const float TRIGGER_RADIUS_EGG = 1.5f;
    public const float SQR_EXPLODE_VELOCITY = 2.5f;
    public const float EGG_THROW_Y_POSITION = 0.2f;

    //NUKE
    public static float FINAL_RADIUS_NUKE = 1e+13f;
    public static float NUKE_CAMERA_SHAKE_TIME = 0.5f;

    //GRIZZLY
    public const float GRIZZLY_TRIGGER_DEACTIVATE_TIMEOUT = 0.5f;
	public const float PANDA_TRIGGER_DEACTIVATE_TIMEOUT = 0.2f;
    public const float RELOAD_SOUND_TIMEOUT_GNOME = 0.8f;
    public static float BIG_WEAPON_CAMERA_SHAKE_TIME = 0.5f;
    public const float KNIGHT_HEAVY_CHARGETIME = 0.8f;
    public const float KNIGHT_HEAVY_CAMERASHAKE = 0.9f;
	/// <summary>
	/// These initial velocity and emission values are static, so code can change them at runtime,
	/// and nothing here restores them.
	/// </summary>
	public static float LOCAL_VELOCITY_ZOMBIE_PUKE_INITIAL = 25f;
    public static float LOCAL_VELOCITY_CANDY_INITIAL = 20f;
    public static float EMISSION_ZOMBIE_PUKE_INITIAL = 30f;
    public static float EMISSION_CANDY_INITIAL = 2f;
    /// <summary>
    /// Both yeti arrays have three entries, so valid indices are 0 to 2 and any other index throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static float[] FROST_LENGTH_YETI = {2, 3, 4};
    public static float[] ICE_WALL_HEALTH_YETI = {200, 300, 400};

	//PUMPKIN
	public const float PUMPKIN_ACCEL_TO_PERCENT = 0.3f;
	public const float PUMPKIN_ACCELERATION = 0.7f;
    public static float PUMPKIN_HEALTH = 200;
    public static float PUMPKIN_LAND_CAMERA_SHAKE = 1;
	public static float PUMPKIN_EXPLOSION_RADIUS = 2;
    /// <summary>
    /// Trail values rise with level: 0.1, then 0.3, then 0.8.
    /// </summary>
    public const float PUMPKIN_TRAIL_LVL1 = 0.1f;
    public const float PUMPKIN_TRAIL_LVL2 = 0.3f;
    public const float PUMPKIN_TRAIL_LVL3 = 0.8f;
	public static float PUMPKIN_EXPLODE_DELAY = 0.8f;
	public static float PUMPKIN_EXPLODE_DIFF = 0.3f;

	//PANDA
	public const float PANDA_FORCE_PUSHBACK = 50f;

	
	
	/// <summary>
	/// A value type, so each copy passed along carries its own damage and direction, while
	/// weaponOwner stays a reference to the same PlayerController.
	/// </summary>
	public struct AttackInfo{
		public PlayerController weaponOwner;
		public float damage;
		public float direction;
		public PlayerType.CharacterType weaponType;
		
		/// <summary>
		/// Arguments come in the order damage, owner, direction, type. Damage and direction are
		/// both float, so swapping them compiles without error.
		/// </summary>
		public AttackInfo(float dmg, PlayerController aWeaponOwner, float direction, PlayerType.CharacterType aWeaponType){
			this.weaponOwner = aWeaponOwner;
			this.damage = dmg;
			this.direction = direction;
			this.weaponType = aWeaponType;
		}
	}
}
