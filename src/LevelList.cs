/*
 * Holds a level list as a single CRLF-separated string, one entry per line, with dash prefixes and
 * names tagged by # or @.
 */
using UnityEngine;

public static class LevelList {
	public static string Levels =
		"\r\n-White Path #WhitePath\r\n--Beginning @\r\n--Door and Key @DoorAndKey\r\n--First Encounter @FirstEncounter\r\n--Second Encounter @SecondEncounter\r\n--Third Encounter @ThirdEncounter\r\n--Third Battle @ThirdBattle\r\n//--LevelSwapPoint @LevelSwapPoint\r\n\r\n//-Playground #Playground\r\n//--Beginning @\r\n";
}
