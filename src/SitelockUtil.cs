/*
 * IsValid returns true for whatever arguments it receives.
 */
using UnityEngine;

public class SitelockUtil
{
	public static bool IsValid( string urlOne = "dravelio.com", string urlTwo = "dravelio.com" )
	{		
		return true;
	}
}
