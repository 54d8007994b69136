/*
 * Represents one server dot as a pooled GameObject. NewUpdateData feeds it each packet, first
 * copying the packet into its fields through NewUpdateFromPackage. It then either returns an
 * active dot to the pool and its player when the packet type is NONE, or activates an inactive dot
 * and sets its colour, material, skin, overlay and name label. Update eases the scale toward the
 * radius derived from mass. Overlay textures loaded in Awake are swapped by FadeIn, FadeOut,
 * AddEffect and RemoveEffect to show powerup state, and CheckIfPlayerIsDead ends the local
 * player's game when its player has no dots or only food left.
 */
using UnityEngine;

public class ObjectDot : MonoBehaviour {

    // Communication.
    private NewDotData.DotType type;
    private int id;
    private float mass;
    private Vector3 localPos;
    private Vector3 localDir;
    /// <summary>
    /// False after a packet whose type is NONE. NewUpdateData then removes the dot or leaves it
    /// inactive.
    /// </summary>
    private bool exists;

    // Gameplay.
    private bool isFood;
    /// <summary>
    /// These type flags and isFood are recomputed from every packet that exists, so at most one of
    /// them is true.
    /// </summary>
    private bool isVirus;
    private bool isPowerup;
    private bool isBomb;
    private bool isPoison;
    private bool isBall;
    private bool isColumn;
    private int playerId;
    private Vector3 dirToSend;
    [HideInInspector]
    public Vector2 refDir;
    /// <summary>
    /// Update eases the scale toward this value, which each packet sets from the mass-derived
    /// radius.
    /// </summary>
    private Vector2 targetLocalScale;

    private bool isLocalPlayer;
    /// <summary>
    /// Player looked up by the packet's player id. Colour, skin, team and powerup display come from
    /// it.
    /// </summary>
    private PlayerDot parent;

    /// <summary>
    /// Overlay textures are loaded once per dot in Awake and assigned to the ball material to show
    /// powerup or flag state.
    /// </summary>
    [HideInInspector]
    public Texture bombOverlayTexture;
    [HideInInspector]
    public Texture boostOverlayTexture;
    [HideInInspector]
    public Texture explosionOverlayTexture;
    [HideInInspector]
    public Texture implosionOverlayTexture;
    [HideInInspector]
    public Texture invulnerabilityOverlayTexture;
    [HideInInspector]
    public Texture poisonOverlayTexture;
    [HideInInspector]
    public Texture shieldOverlayTexture;
    [HideInInspector]
    public Texture emptyOverlayTexture;
    [HideInInspector]
    public Texture flagRedOverlayTexture;
    [HideInInspector]
    public Texture flagBlueOverlayTexture;

    /// <summary>
    /// This dot's own effect, read only by AddEffect. FadeIn reads the parent's effect instead.
    /// </summary>
    private PowerupManager.PowerupType activePowerupEffect;
    private float powerupEffectEndTime;

    /// <summary>
    /// Duration passed to the shield and boost particle effects in FadeIn.
    /// </summary>
    [HideInInspector]
    public float endEffectTime;

    /// <summary>
    /// Loads the overlay textures and resets motion and effect state. Awake runs before any packet
    /// can arrive, so NewUpdateData can rely on them.
    /// </summary>
    void Awake() {

        bombOverlayTexture = Resources.Load("Skins/PowerupSkins/bomb") as Texture;
        boostOverlayTexture = Resources.Load("Skins/PowerupSkins/boost") as Texture;
        explosionOverlayTexture = Resources.Load("Skins/PowerupSkins/explosion") as Texture;
        poisonOverlayTexture = Resources.Load("Skins/PowerupSkins/poison") as Texture;
        shieldOverlayTexture = Resources.Load("Skins/PowerupSkins/shield") as Texture;
        implosionOverlayTexture = Resources.Load("Skins/PowerupSkins/implosion") as Texture;
        invulnerabilityOverlayTexture = Resources.Load("Skins/PowerupSkins/invulnerability") as Texture;
        emptyOverlayTexture = Resources.Load("Skins/PowerupSkins/empty") as Texture;
        flagRedOverlayTexture = Resources.Load("Skins/PowerupSkins/flagred") as Texture;
        flagBlueOverlayTexture = Resources.Load("Skins/PowerupSkins/flagblue") as Texture;

        localDir = Vector3.zero;
        localPos = Vector3.zero;
        refDir = Vector2.zero;
        dirToSend = Vector3.zero;
        targetLocalScale = Vector2.one;
        activePowerupEffect = PowerupManager.PowerupType.UNKNOWN;
        powerupEffectEndTime = 0;
    }

    void Update() {
        // Moves the scale a fraction of the gap each frame, about a sixth at 60 fps (10/60), so
        // size changes from mass look smooth.
        transform.localScale = Vector2.Lerp(transform.localScale, targetLocalScale, Time.deltaTime * 10);
    }

    /// <summary>
    /// Entry point for each packet about this dot. The packet is always applied first, so type, id
    /// and parent are current before the dot is removed or styled.
    /// </summary>
    public void NewUpdateData(NewDotData dotData, PhysicsManager physics, MultiplayerController multiplayerController) {

        if (gameObject.activeInHierarchy) {
            NewUpdateFromPackage(dotData, physics, multiplayerController);
            // An active dot whose packet says NONE goes back to the pool and leaves its player's
            // dot list.
            if (!exists) {

                GameManager.GM.dots.ReturnDot(this);
                parent.RemoveDot(this);
            }
        }
        else {
            NewUpdateFromPackage(dotData, physics, multiplayerController);
            // An inactive dot with a NONE packet stays inactive and is not added anywhere.
            if (!exists)
                return;

            Color dotColor = parent.DotColor;

            // Material type 1 is used for virus, powerup, bomb and poison; all others keep 0.
            // Colour defaults to the owning player's colour.
            int materialType = 0;
            if(this.type == NewDotData.DotType.VIRUS)
            {
                dotColor = Color.green;
                materialType = 1;
            }
            else if(this.type == NewDotData.DotType.POWERUP)
            {
                dotColor = Color.yellow;
                materialType = 1;
            }
            else if(this.type == NewDotData.DotType.BOMB)
            {
                dotColor = Color.black;
                materialType = 1;
            }
            else if (this.type == NewDotData.DotType.POISON)
            {
                dotColor = new Color(0.5f, 0.3f, 0.0f, 1);
                materialType = 1;
            }
            else if (this.type == NewDotData.DotType.BALL)
            {
                dotColor = Color.white;
                // In PAYLOAD and CTF rooms the ball takes a team colour: red when its player id is
                // Config.otherTeamBallId, else blue.
                if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD || GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF)
                    dotColor = playerId == Config.otherTeamBallId ? Color.red : Color.blue;
            }
            else if(this.type == NewDotData.DotType.COLUMN)
            {
                // Columns are coloured by board half: blue left of centre, red from the centre
                // rightward.
                if (localPos.x < Config.sceneSizeX*0.5f)
                    dotColor = Color.blue;
                else
                    dotColor = Color.red;
            }
            else if (this.type == NewDotData.DotType.FOOD && playerId == Config.virusPlayerId)
                dotColor = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
            
            gameObject.SetActive(true);

            Vector3 scale = transform.localScale;
            // Starts at the minimum-mass radius; Update then grows it toward targetLocalScale, so
            // new dots scale in.
            scale.x = scale.y = ObjectDotUtils.GetRadius(Config.dotMinMass);
            transform.localScale = scale;

            BallMaterialFitToScene ballMaterialFitToScene = gameObject.GetComponentInChildren<BallMaterialFitToScene>();
            ballMaterialFitToScene.SetSceneSize();

            ballMaterialFitToScene.ChangeType(materialType);
            ballMaterialFitToScene.ChangeColor(dotColor);

            SetSkin();
            // The overlay is cleared after the skin is set, and FadeIn may then apply a powerup
            // overlay from the parent's state.
            ballMaterialFitToScene.ChangeOverlayTexture(emptyOverlayTexture);

            FadeIn();

            gameObject.GetComponentInChildren<FollowAnotherObject>().InitializeDotName();
            // Respawned marks that the player has live dots again, which CheckIfPlayerIsDead
            // requires before it ends the game.
            parent.AddDot(this);
            parent.Respawned = true;
        }

        // Tracks the session's highest mass using the local player's total mass. An equal value
        // also rewrites the statistic.
        if (isLocalPlayer) {
            float mass = GameManager.GM.LocalPlayer.GetMass();
            if (mass >= ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.HIGEST_MASS)) {
                ProfilesManager.statistics.SetSessionValue(StatisticsManager.Type.HIGEST_MASS, mass);
            }
        }
    }

    void NewUpdateFromPackage(NewDotData dotData, PhysicsManager physics, MultiplayerController multiplayerController) {
        // A NONE packet only clears exists and leaves every other field as it was.
        exists = dotData.type != NewDotData.DotType.NONE;

        if (!exists)
            return;

        this.type = dotData.type;
        this.id = dotData.id;
        this.playerId = dotData.playerID;
        this.mass = dotData.mass;
        // Only x and y are copied, so the z of localPos and localDir keep their earlier values.
        localPos.x = dotData.pos[0];
        localPos.y = dotData.pos[1];
        localDir.x = dotData.dir[0];
        localDir.y = dotData.dir[1];

        isPowerup = dotData.type == NewDotData.DotType.POWERUP;
        isFood = dotData.type == NewDotData.DotType.FOOD;
        isVirus = dotData.type == NewDotData.DotType.VIRUS;
        isBomb = dotData.type == NewDotData.DotType.BOMB;
        isPoison = dotData.type == NewDotData.DotType.POISON;
        isBall = dotData.type == NewDotData.DotType.BALL;
        isColumn = dotData.type == NewDotData.DotType.COLUMN;

        // Both lookups depend on playerID: isLocalPlayer compares it with the local player's id,
        // and parent is fetched from the multiplayer controller.
        isLocalPlayer = dotData.playerID == GameManager.GM.LocalPlayer.Id;
        parent = multiplayerController.GetPlayerById(dotData.playerID);

        // Called after the fields above are filled, with this dot as argument.
        physics.UpdatePositionFromPackage(this);

        float newScale = ObjectDotUtils.GetRadius(this);
        targetLocalScale.x = targetLocalScale.y = newScale;

        Vector3 position = transform.position;
        // z is minus mass over Config.dotMaxMass, so heavier dots sit at more negative z. For
        // example, a mass of half dotMaxMass gives z -0.5.
        position.z = -(float)(mass / Config.dotMaxMass);
        transform.position = position;
    }

    /// <summary>
    /// Acts only when the dot's player is empty or holds only food. The game-over path runs for the
    /// local player's dot and only once per life, because Respawned is cleared afterwards whoever
    /// owns the dot.
    /// </summary>
    public void CheckIfPlayerIsDead() {

        if (GameManager.GM.LocalPlayer != null && parent != null && (parent.IsEmpty() || parent.AllDotsAreFood())) {
            if (playerId == GameManager.GM.LocalPlayer.Id && parent.Respawned) {

            // Lets ObjectCamera keep the saved SLITHER view until game over is set.
            GameManager.keepLastViewAfterDeath = true;

            // In SLITHER rooms game over is delayed 3 seconds through Invoke, which calls
            // OnGameOver by name; other rooms end at once.
            if(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER)
                    Invoke("OnGameOver", 3);
                else
                    OnGameOver();
            }
            parent.Respawned = false;
        }
    }

    void OnGameOver() {
        GameManager.GM.LocalPlayer.GameOver();
    }

    /// <summary>
    /// The ball skin depends on room type: PAYLOAD, CTF and SOCCER each have their own skin name,
    /// and any other room uses the default.
    /// </summary>
    void SetSkinForFootballVariations() {

        switch (GameManager.GM.CurrentRoom.type) {

            case MasterServerCommand.RoomType.PAYLOAD:
                SkinManager.GetSkin("bombprojectile", this);
                break;
            case MasterServerCommand.RoomType.CTF:
                SkinManager.GetSkin("flag", this);
                break;
            case MasterServerCommand.RoomType.SOCCER:
                SkinManager.GetSkin("soccer", this);
                break;
            default:
                SkinManager.GetSkin("default", this);
                break;
        }

    }

    /// <summary>
    /// Picks the skin by dot type in this order: powerup, ball, column, bomb, poison, then player
    /// dots. Food and virus fall through to the default skin.
    /// </summary>
    void SetSkin() {

        if (isPowerup) {
            SkinManager.GetSkin("powerup", this);
        }
        else if (isBall) {
            SetSkinForFootballVariations();
        }
        else if (isColumn) {
            SkinManager.GetSkin("default", this);
        }
        else if (isBomb) {
            SkinManager.GetSkin("bombprojectile", this);

            // Bomb dots get particle effect 3 from PowerupManager, parented at the dot centre and
            // removed by DestroyPowerupEffectGently with arguments 3 and 3.5. Poison below uses
            // effect 4 with 15 and 15.5.
            GameObject effect = (GameObject) Instantiate(PowerupManager.instance.particleEffects[3], Vector3.zero, Quaternion.identity);
            effect.transform.parent = gameObject.transform;
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = Vector3.zero;
            effect.SetActive(true);

            ParticleSystem.EmissionModule em = effect.GetComponent<ParticleSystem>().emission;
            em.enabled = true;
            effect.GetComponent<ParticleSystem>().Play();

            PowerupManager.instance.StartCoroutine(PowerupManager.DestroyPowerupEffectGently(effect, 3, 3.5f));
        }
        else if (isPoison) {
            SkinManager.GetSkin("pooppoison", this);

            GameObject effect = (GameObject) Instantiate(PowerupManager.instance.particleEffects[4], Vector3.zero, Quaternion.identity);
            effect.transform.parent = gameObject.transform;
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = Vector3.zero;
            effect.SetActive(true);

            ParticleSystem.EmissionModule em = effect.GetComponent<ParticleSystem>().emission;
            em.enabled = true;
            effect.GetComponent<ParticleSystem>().Play();

            PowerupManager.instance.StartCoroutine(PowerupManager.DestroyPowerupEffectGently(effect, 15, 15.5f));
        }
        else if (!isFood && !isVirus && !isBomb && !isPoison) {
            // A player dot with no premium skin uses a skin named after the player if SkinManager
            // has one, else the default.
            if (string.IsNullOrEmpty(parent.Skin)) {
                if (SkinManager.IsSkinAvailable(parent.Name)) {
                    SkinManager.GetSkin(parent.Name, this);
                }
                else {
                    SkinManager.GetSkin("default", this);
                }
            }
            else {
                SkinManager.GetPremiumSkin(parent.Skin, null, null, null, null, this);
            }
        }
        else {
            SkinManager.GetSkin("default", this);
        }
    }

    public void ChangeLevel() {
        // Rebuilds the name label, if the dot has one, by destroying and re-creating it.
        FollowAnotherObject followAnotherObject = gameObject.GetComponentInChildren<FollowAnotherObject>();
        if (followAnotherObject != null) {
            followAnotherObject.DestroyDotName();
            followAnotherObject.InitializeDotName();
        }
    }

    public void FadeIn() {

        // Food, poison and bomb dots get no powerup display. Each check reads the parent's active
        // effect, so all of a player's dots show the same state.
        if (!isFood && !isPoison && !isBomb) {
            if (parent.ActivePowerupEffect == PowerupManager.PowerupType.SHIELD) {
                PowerupManager.PowerUpDotParticleEffect(parent.ActivePowerupEffect, this, endEffectTime);
                Color dotColor = new Color();
                // The shield tint halves each channel's distance to white; for example, red 0.2
                // becomes 1 - 0.8*0.5 = 0.6. FadeOut restores the plain colour.
                dotColor.r = 1 - (1 - parent.DotColor.r) * 0.5f;
                dotColor.g = 1 - (1 - parent.DotColor.g) * 0.5f;
                dotColor.b = 1 - (1 - parent.DotColor.b) * 0.5f;
                dotColor.a = parent.DotColor.a;

                BallMaterialFitToScene ballMaterialFitToScene = gameObject.GetComponentInChildren<BallMaterialFitToScene>();
                ballMaterialFitToScene.ChangeColor(dotColor);
                ballMaterialFitToScene.ChangeOverlayTexture(shieldOverlayTexture);
            }

            if (parent.ActivePowerupEffect == PowerupManager.PowerupType.BOOST) {
                PowerupManager.PowerUpDotParticleEffect(parent.ActivePowerupEffect, this, endEffectTime);
                // The camera effect runs only when the player found for this dot id is the local
                // player.
                if (GameManager.GM.dots.GetPlayerDot(id) == GameManager.GM.LocalPlayer)
                    PowerupManager.PowerUpCameraEffect(parent.ActivePowerupEffect, true);
                BallMaterialFitToScene ballMaterialFitToScene = gameObject.GetComponentInChildren<BallMaterialFitToScene>();
                ballMaterialFitToScene.ChangeOverlayTexture(boostOverlayTexture);
            }

            if (parent.ActivePowerupEffect == PowerupManager.PowerupType.EXPLOSION) {
                PowerupManager.PowerUpDotParticleEffect(parent.ActivePowerupEffect, this, 1.5f);
                BallMaterialFitToScene ballMaterialFitToScene = gameObject.GetComponentInChildren<BallMaterialFitToScene>();
                ballMaterialFitToScene.ChangeOverlayTexture(explosionOverlayTexture);
            }

            if (parent.ActivePowerupEffect == PowerupManager.PowerupType.IMPLOSION) {
                BallMaterialFitToScene ballMaterialFitToScene = gameObject.GetComponentInChildren<BallMaterialFitToScene>();
                ballMaterialFitToScene.ChangeOverlayTexture(implosionOverlayTexture);
            }

            if (parent.ActivePowerupEffect == PowerupManager.PowerupType.FLAG) {
                BallMaterialFitToScene ballMaterialFitToScene = gameObject.GetComponentInChildren<BallMaterialFitToScene>();
                GoalNotification.instance.ShowFlagTaken(parent.TeamId);
                // Team 1 carriers show the blue flag; any other team shows the red flag.
                if (parent.TeamId == 1) {
                    ballMaterialFitToScene.ChangeOverlayTexture(flagBlueOverlayTexture);
                }
                else {
                    ballMaterialFitToScene.ChangeOverlayTexture(flagRedOverlayTexture);
                }
            }

            // UNDEFINED still triggers a particle effect, with 2 as its time argument.
            if (parent.ActivePowerupEffect == PowerupManager.PowerupType.UNDEFINED)
                PowerupManager.PowerUpDotParticleEffect(parent.ActivePowerupEffect, this, 2f);
        }
    }

    public void FadeOut() {
        // Undoes FadeIn by restoring the player's colour and clearing the overlay, for the same
        // dot types FadeIn handles.
        if (!isFood && !isPoison && !isBomb) {
            BallMaterialFitToScene ballMaterialFitToScene = gameObject.GetComponentInChildren<BallMaterialFitToScene>();
            ballMaterialFitToScene.ChangeColor(parent.DotColor);
            ballMaterialFitToScene.ChangeOverlayTexture(emptyOverlayTexture);
        }
    }

    public void AddEffect() {
        // Uses this dot's own effect, not the parent's; only POISON has an overlay here.
        if (activePowerupEffect == PowerupManager.PowerupType.POISON) {
            BallMaterialFitToScene ballMaterialFitToScene = gameObject.GetComponentInChildren<BallMaterialFitToScene>();
            ballMaterialFitToScene.ChangeOverlayTexture(poisonOverlayTexture);
        }
    }

    public void RemoveEffect() {
        // Clears the overlay for any dot type, unlike FadeOut.
        BallMaterialFitToScene ballMaterialFitToScene = gameObject.GetComponentInChildren<BallMaterialFitToScene>();
        ballMaterialFitToScene.ChangeOverlayTexture(emptyOverlayTexture);
    }

    // Properties

    public float PowerupEffectEndTime
    {
        get
        {
            return powerupEffectEndTime;
        }
        set
        {
            powerupEffectEndTime = value;
        }
    }

    public PowerupManager.PowerupType ActivePowerupEffect
    {
        get
        {
            return activePowerupEffect;
        }
        set
        {
            activePowerupEffect = value;
        }
    }

    public bool IsPoison {
        get {
            return isPoison;
        }
    }

    public bool IsBomb {
        get {
            return isBomb;
        }
    }

    public bool IsPowerup {
        get {
            return isPowerup;
        }
    }

    public bool IsFood {
        get {
            return isFood;
        }
    }

    public bool IsVirus {
        get {
            return isVirus;
        }
    }

    public bool IsBall {
        get {
            return isBall;
        }
    }

    public bool IsColumn {
        get {
            return isColumn;
        }
    }

    /// <summary>
    /// Other code can set this to override the size Update eases toward; a later packet overwrites
    /// it with the mass-derived radius.
    /// </summary>
    public Vector2 TargetLocalScale {
        get {
            return targetLocalScale;
        }
        set {
            targetLocalScale = value;
        }
    }

    public bool IsLocalPlayer {
        get {
            return isLocalPlayer;
        }
        set {
            isLocalPlayer = value;
        }
    }

    public NewDotData.DotType Type {
        get {
            return type;
        }
        set {
            type = value;
        }
    }

    public int Id {
        get {
            return id;
        }
    }

    public int PlayerId {
        get {
            return playerId;
        }
    }

    public PlayerDot Parent {
        get {
            return parent;
        }
        set {
            parent = value;
        }
    }

    public Vector3 DirToSend {
        get {
            return dirToSend;
        }
    }

    public float Mass {
        get {
            return mass;
        }
        set {
            mass = value;
        }
    }

    public Vector3 LocalPos {
        get {
            return localPos;
        }
        set {
            localPos = value;
        }
    }

    public Vector3 LocalDir {
        get {
            return localDir;
        }
        set {
            localDir = value;
        }
    }

    public bool Exists {
        get {
            return exists;
        }
    }

    /// <summary>
    /// Builds debug text with the id, owner, local flag, type, position and mass.
    /// </summary>
    public override string ToString() {
        return "[Dot] | Id: " + id + " | Player Id: " + playerId + " | Is Local Player: " + isLocalPlayer +
            " | Type: " + type + " | Pos: " + localPos + " | Mass: " + mass;
    }

    /// <summary>
    /// Recomputed from the dot's current state on each read.
    /// </summary>
    public float Radius
    {
        get
        {
            return ObjectDotUtils.GetRadius(this);
        }
    }


}
