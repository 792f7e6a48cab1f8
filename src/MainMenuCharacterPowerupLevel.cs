/*
 * Holds references for one power-up level display. As written, GetPoints returns 0 and the other
 * two methods have empty bodies.
 */
using UnityEngine;

public class MainMenuCharacterPowerupLevel : MonoBehaviour
{
	public	PowerupType						powerupType;
	public	SlotProgressBar					progressBar;
	public	UILabel							valueLabel;
	
	private CharacterDatabase				database;
	private int								max;
	private int								min;

	public int GetPoints(CharacterDefinition characterDefinition, int level)
	{
		return 0;
	}
	
	public void Initialize(GameMenu gameMenu)
	{
	}

	public void UpdateLevel(CharacterDefinition characterDefinition, int level)
	{
	}
}
