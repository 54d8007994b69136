/*
 * Holds the game's shared tuning values as mutable statics: scene and room sizes, player caps per
 * room kind, food, dot and virus mass, speed and absorption figures, collision passes and respawn
 * mass caps, plus app store links. Three helpers sit beside them: a random alphanumeric key, an
 * experience curve over level, and a platform name that is fixed in code.
 */
using UnityEngine;
using System.Security.Cryptography;

public class Config {

	public static float sceneSizeX = 128;
	public static float sceneSizeY = 128;
    public static float smallRoomSize = 64;

    public static int maxPlayersInRoom = 40;
    public static int maxPlayersInSoccerRoom = 10;
    public static int maxPlayersInDominationRoom = 12;
    public static int maxPlayersInSmallFFARoom = 10;
    public static int maxPlayersInSmallTeamsRoom = 12;

    public static float foodMass = 1;
	public static float foodMassAbsorbtion = 1;
	public static float foodPerUnit = 1;
	public static float foodAliveRatio = 0.5f;
	
	public static float velConst = 0.25f;
	public static float dotMaxSpeed = 7;
    public static float dotMinSpeed = 0.5f;
	public static float dotStartingMass = 10;
    public static float dotMinMass = 15;
	public static float dotMaxMass = 22500;
	public static float dotSpeedTolerance = 1.1f;
	public static float zeroMovementThreshold = 0.1f;
	public static float minMassToSplit = 34;
	public static float maxSplitRange = 7;
	public static float splitDeceleration = 7;
	public static float dotMassAbsorbtion = 0.8f;
	public static float dotMassAbsorbtionThreshold = 1.25f;
	public static float dotDiameterCoveredToAbsorb = 0.7f;

	public static float virusMinMass = 131;
	public static float virusMassAbsorbtion = 0.7f;
	public static float virusMassAbsorbtionThreshold = 1.15f;
	public static float virusDiameterCoveredToAbsorb = 0.7f;

	public static int virusPlayerId = - 1;
	public static int otherTeamBallId = - 2;

	/// <summary>
	/// These two factors are reciprocals (0.12566371 × 7.957747 ≈ 1), so converting a mass to units
	/// and back returns the original value.
	/// </summary>
	public static float massToUnitSquare = 0.12566371f;
	public static float unitSquareToMass = 7.957747f;
	
	public static int collisionIterations = 2;
	public static float deepCollisionThreshold = 0.3f;
    public static float boundCollisionOverlap = 0.3f;

    public static float cameraCollisionOffset = 5;

    public static float maxRespawnMass = 2000;
    public static float maxRespawnMassInSoccerMode = 200;
    public static float maxRespawnMassInDominationMode = 500;

    public static float dotPremiumMinMass = 45;

    public static string androidAppUrl = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID";
    public static string iOSAppUrl = "https://itunes.apple.com/us/app/idYOUR_IOS_APP_ID";
    public static string wpAppUrl = "https://www.microsoft.com/store/apps/YOUR_WINDOWS_APP_ID";

    /// <summary>
    /// Returns length characters, each picked by a random byte modulo 62.
    /// </summary>
    public static string GetSecretKey(int length = 10) {
        // The 62-character alphabet sets the modulus; a length of 0 yields an empty string, and
        // the crypto provider is disposed as soon as the bytes are filled.
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        var stringChars = new char[length];
        var randomBytes = new byte[stringChars.Length];
        using (var random = new RNGCryptoServiceProvider()) {
            random.GetBytes(randomBytes);
        }

        for (int i = 0; i < stringChars.Length; i++) {
            stringChars[i] = chars[randomBytes[i] % chars.Length];
        }

        return new string(stringChars);
    }

    public static float GetMaxExp(float level) {
        // Quadratic in level: level 1 gives 15 × (1 + 1 + 4) = 90, level 2 gives 15 × (4 + 2 + 4)
        // = 150.
        return 15 * (Mathf.Pow(level, 2) + level + 4);
    }

    public static string GetRuntimePlatform() {
        // Returns the same string on every device, whatever platform the build runs on.
        return "ANDROID";
    }
}
