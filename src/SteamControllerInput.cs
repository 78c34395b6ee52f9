/// <summary>
/// Button masks for SteamControllerRelay, built like SteamVR's (1ul << button id).
/// </summary>
public static class SteamControllerInput {
	public const ulong A = 1ul << (int)Valve.VR.EVRButtonId.k_EButton_A;
}
