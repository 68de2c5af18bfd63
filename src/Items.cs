/*
 * Reads and writes the best score through PlayerPrefs, defaulting to zero.
 */
using UnityEngine;


public class Items{

	public static int bestScore
	{
		get
		{
			return 
                PlayerPrefs.GetInt ("bestScore", 0);
		}
		set
		{
				
			PlayerPrefs.SetInt ("bestScore", value);

		}
	}
		
		

}
