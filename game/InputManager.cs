/*
 * Holds the game's control bindings in a singleton that persists across scenes. Boat controls use
 * sticks, shoulder buttons, WASD and G/H; turret controls use sticks, a trigger, the arrow keys
 * and keypad 0. Stick and button controls are split by their first argument: 0 for boat and 1 for
 * turret. BoatController and TurretController read these fields through
 * Singleton<InputManager>.Instance and use the key value unless the stick or button is nonzero.
 * Start creates the InputMaster for this object.
 */
using UnityEngine;
using FenteRex.IO;
using FenteRex.IO.Xbox;

public class InputManager : Singleton<InputManager>
{
	public InputMaster Master{get; private set;}

	public XStickControl BoatControlLeftStick = new XStickControl(0, XStick.StickLeft){
		Name = "Boat Control Rudder And Speed",
		Dead = 0.2f
	};
	public XStickControl BoatControlRightStick = new XStickControl(0, XStick.StickRight){
		Name = "Boat Control Rudder",
		Dead = 0.2f
	};

	
	/// <summary>
	/// Both shoulders feed one value, which ShiftWeight uses instead of the G/H keys whenever it is
	/// nonzero.
	/// </summary>
	public XButtonControl BoatControlShoulderButtons = new XButtonControl(0, XButton.ShoulderLeft, XButton.ShoulderRight){
		Name = "Boat Control Shift Weight",
	};

	public KeyControl BoatControlLeftKeyControlHorizontal = new KeyControl(KeyCode.D, KeyCode.A){
		Name = "Boat Control Rudder ",
		Sensitivity = 4f
	};

	public KeyControl BoatControlLeftKeyControlVertical = new KeyControl(KeyCode.W, KeyCode.S){
		Name = "Boat Control Speed",
		Sensitivity = 4f
	};

	public KeyControl BoatControlRightKeyControlHorizontal = new KeyControl(KeyCode.H, KeyCode.G){
		Name = "Boat Control Shift Weight",
		Sensitivity = 4f
	};

	

	public XStickControl TurretControlLeftStick = new XStickControl(1, XStick.StickLeft){
		Name = "Turret Control Turn",
		Dead = 0.2f
	};
	public XStickControl TurretControlRightStick = new XStickControl(1, XStick.StickRight){
		Name = "Turret Control UpDown",
		Dead = 0.2f
	};
	
	
	public XButtonControl TurretFireTrigger = new XButtonControl(1, XButton.ShoulderRight){
		Name = "Turret Fire",
	};
	
	public KeyControl TurretControlLeftKeyControlHorizontal = new KeyControl(KeyCode.RightArrow, KeyCode.LeftArrow){
		Name = "Turret Control Turn",
		Sensitivity = 5f
	};
	
	public KeyControl TurretControlRightKeyControlVertical = new KeyControl(KeyCode.UpArrow, KeyCode.DownArrow){
		Name = "Turret Control UpDown",
		Sensitivity = 5f
	};

	/// <summary>
	/// TurretController reads this key through its Down state and the trigger through its Value.
	/// </summary>
	public KeyControl TurretFireKey = new KeyControl(KeyCode.Keypad0){
		Name = "Turret Fire",
	};
	void Start()
	{
		Master = InputMaster.CreateMaster(this);
		// Keeps this object and its bindings alive across scene loads.
		DontDestroyOnLoad(this);
	}
}
