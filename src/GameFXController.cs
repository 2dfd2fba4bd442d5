using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Central pool of visual effects keyed by prefab name. Pooled objects are reused when inactive, so
/// any caller that leaves an effect active keeps it from being reused and makes the pool grow.
/// </summary>
public class GameFXController : MonoBehaviour {
    protected static GameFXController _instance;

    private GameObject _splashesPoolGO;
    private GameObject _particleFXPoolGO;

    private Dictionary<string, List<GameObject>> _skillsFXPools = new Dictionary<string, List<GameObject>>();

    private List<Material> mats = new List<Material>();

    private List<GameObject> _damageSplashFXPool = new List<GameObject>();
    private List<GameObject> _healSplashFXPool = new List<GameObject>();

    private Vector3 _localRowAreaPos = Vector3.zero;
    private Vector3 _rivalRowAreaPos = Vector3.zero;

    private float _heightFXAdjustment = 0.1f;
    private float _heightFXAdjustmentBelow = -0.2f;

    private int _SplashesNumber = 18;
    private float _damageSplashFXDuration = 2f;

    public static GameFXController Instance {
        get {
            if (_instance != null)
                return _instance; 
         
            // Reuses a scene instance when there is one. Otherwise a bare controller is created,
            // and it still needs Init before row positions and pools exist.
            _instance = FindObjectOfType<GameFXController>();
            if (_instance == null) {
                _instance = new GameObject(typeof(GameFXController).Name).AddComponent<GameFXController>();
            }
            return _instance;
        }
    }

    void OnDestroy() {
        if (_damageSplashFXPool != null) {
            // Only the splash objects are destroyed explicitly. Skill effects are children of this
            // object and go with it.
            for (int a = _damageSplashFXPool.Count - 1; a > -1; a--) {
                Destroy(_damageSplashFXPool[a]);
            }
        }
        if (_healSplashFXPool != null) {
            for (int a = _healSplashFXPool.Count - 1; a > -1; a--) {
                Destroy(_healSplashFXPool[a]);
            }
        }
        if (mats != null) {
            for (int a = mats.Count - 1; a > -1; a--) {
                mats[a] = null;
            }
            mats.Clear();
        }
        if (_skillsFXPools != null) {
            _skillsFXPools.Clear();
        }
        
        _splashesPoolGO = null;
        _particleFXPoolGO = null;
    }

    /// <summary>
    /// Call to initialize when needed. 
    /// Can't use the Awake because this belongs to the controllers and it needs the controller to be created
    /// so first we create the object, add the script and therefore using the script automatically calls the awake instantiating the object if none is present in the scene
    /// therefore the controller finds two instances, one is incorrect, so we have to manually initialize the singleton
    /// </summary>
    public void Init() {
        //Fill splashes pools
        _localRowAreaPos = GameObject.Find("LocalRowFX").transform.position;
        _rivalRowAreaPos = GameObject.Find("RivalRowFX").transform.position;
        _splashesPoolGO = new GameObject("SplashesDamagePool");
        _splashesPoolGO.transform.parent = this.transform;

        // Prefills 18 damage and 18 heal splashes, inactive and parented under one holder.
        for (int a = 0; a < _SplashesNumber; a++) {
            GameObject go = Instantiate(Resources.Load("Prefabs/SkillsFX/Splashes/SplashEffect")) as GameObject;
            GameObject go2 = Instantiate(Resources.Load("Prefabs/SkillsFX/Splashes/SplashHealEffect")) as GameObject;
            go.transform.parent = _splashesPoolGO.transform;
            go2.transform.parent = _splashesPoolGO.transform;
            _damageSplashFXPool.Add(go);
            _healSplashFXPool.Add(go2);
            go.SetActive(false); go2.SetActive(false);
        }

        _particleFXPoolGO = new GameObject("ParticleFXPool");
        _particleFXPoolGO.transform.parent = this.transform;
    }

    // --------------------------------------------------------

    /// <summary>
    /// Plays a FX of a mesh that has some material changes overtime
    /// </summary>
    /// <param name="nameFX"></param>
    /// <param name="affectedCard"></param>
    /// <param name="SkillFXFinishedEmmitingCallBack"></param>
    /// <param name="finishOnPlaying"></param>
    public void ShowMeshFX(string nameFX, CardUI affectedCard, E_CardType type, bool isShield = false, System.Action SkillFXFinishedEmmitingCallBack = null, bool finishOnPlaying = false)
    {
        if (nameFX == string.Empty) {
            nameFX = "FireMeshGlow";
        }

        //Remove clone form name for pooling
        nameFX = nameFX.Replace("(Clone)", string.Empty);

        List<GameObject> poolList;
        bool aux = false;
        GameObject go;
        if (_skillsFXPools.ContainsKey(nameFX)) {
            _skillsFXPools.TryGetValue(nameFX, out poolList);
            go = FindFreeFXInExistingPool(nameFX, "MeshGlow", poolList);
        }
        else {
            //If we are here maybe we haven't created the pool list or the object isn't there
            go = CreateNewPoolAndInstantiateFX(nameFX, "MeshGlow");
        }

        if (go != null) {
            go.transform.position = new Vector3(affectedCard.transform.position.x, affectedCard.transform.position.y + _heightFXAdjustmentBelow, affectedCard.transform.position.z);
            ParticleSystem particleSystem = go.GetComponent<ParticleSystem>();
            ParticleSystem.ShapeModule shape = particleSystem.shape;

            //Adapt param fx from app to emit from shape in card
            shape.shapeType = ParticleSystemShapeType.MeshRenderer;
            // Names containing EOT or DR emit from the superior light mesh. The check is
            // case-insensitive and substring-based, so any name containing "dr" matches.
            if (nameFX.ToUpper().Contains("EOT") || nameFX.ToUpper().Contains("DR")) shape.meshRenderer = affectedCard.SuperiorLight;
            else if (!isShield) shape.meshRenderer = affectedCard.MeshGlow;
            else shape.meshRenderer = affectedCard.shieldMesh;

            if (!aux) { //this if-case works for setting once. 
                FXController controller = go.GetComponent<FXController>();
                controller.setCard(affectedCard);
                controller.SetUp(SkillFXFinishedEmmitingCallBack); aux = true;
            }

            //If the particle System has subemitters, asign individually the particlesystem
            ParticleSystem[] emitters = go.GetComponentsInChildren<ParticleSystem>();
            // GetComponentsInChildren includes the root, so the root shape is assigned twice, once
            // above and once here.
            foreach (ParticleSystem emtr in emitters) {
                ParticleSystem.ShapeModule shapeEmitters = emtr.shape;

                //Adapt param fx from app to emit from shape in card
                shapeEmitters.shapeType = ParticleSystemShapeType.MeshRenderer;
                if (nameFX.ToUpper().Contains("EOT") || nameFX.ToUpper().Contains("DR")) shapeEmitters.meshRenderer = affectedCard.SuperiorLight;
                else if (!isShield) shapeEmitters.meshRenderer = affectedCard.MeshGlow;
                else shapeEmitters.meshRenderer = affectedCard.shieldMesh;
            }

            go.SetActive(true);
            go.GetComponent<FXController>().InitFX();
        }
    }

    public void HideMeshFX(CardController targetToDisable, string nameFX) {
        nameFX = nameFX.Replace("(Clone)", string.Empty);

        if (_skillsFXPools.ContainsKey(nameFX)) {  
            List<GameObject> poolList;
            _skillsFXPools.TryGetValue(nameFX, out poolList);
            GameObject go = deactivateFromPool(nameFX, "MeshGlow", poolList, targetToDisable);
            // go is null here if the prefab load failed, and the call throws.
            go.SetActive(false);
        }
    }

    public void hideTurnFX() {
        List<GameObject> poolListLocal = new List<GameObject>();
        List<GameObject> poolListRival = new List<GameObject>();

        if (_skillsFXPools.ContainsKey("TurnEffect_Local")) {
            _skillsFXPools.TryGetValue("TurnEffect_Local", out poolListLocal);
            poolListLocal[0].gameObject.SetActive(false);
        }

        if (_skillsFXPools.ContainsKey("TurnEffect_Rival")) {
            _skillsFXPools.TryGetValue("TurnEffect_Rival", out poolListRival);
            poolListRival[0].gameObject.SetActive(false);
        }
    }

    public void ShowTurnFX(E_Turn who) {

        string nameFX = string.Empty;
        if (who == E_Turn.LOCAL) {
            nameFX = "TurnEffect_Local";
        }
        else {
            nameFX = "TurnEffect_Rival";
        }

        List<GameObject> poolList;
        GameObject go;
        if (_skillsFXPools.ContainsKey(nameFX)) {
            _skillsFXPools.TryGetValue(nameFX, out poolList);
            go = FindFreeFXInExistingPool(nameFX, "TurnEffects", poolList);
        }
        else {
            //If we are here maybe we haven't created the pool list or the object isn't there
            go = CreateNewPoolAndInstantiateFX(nameFX, "TurnEffects");
        }

        if (go != null) {
            go.transform.DOLocalMoveY(_heightFXAdjustmentBelow, 0.1f, false);
            go.SetActive(true);
        }
    }

    public void SendProjectileFX(string nameFX, CardController caster, CardController receiver = null, float jumpTime = 1f, System.Action SkillFXFinishedEmmitingCallBack = null, List<E_Row> affectedRows = null) {
        if (nameFX == string.Empty) {
            nameFX = "FireProjectileLegacyObj";
        }
        GameObject fx;

        bool aux = false;
        _heightFXAdjustment = 1f;
        if (_skillsFXPools.ContainsKey(nameFX)) {

            List<GameObject> poolList;
            _skillsFXPools.TryGetValue(nameFX, out poolList);
            fx = FindFreeFXInExistingPool(nameFX, "Projectiles", poolList);
        }
        else {
            //If we are here maybe we haven't created the pool list or the object isn't there
            fx = CreateNewPoolAndInstantiateFX(nameFX, "Projectiles");

        }

        if (fx != null) {
            ProjectileScript projectileController = fx.GetComponent<ProjectileScript>();

            // With no caster, the object starts from its current position and is still set up and
            // activated here.
            if (caster != null) {
                fx.transform.position = new Vector3(caster.transform.position.x, caster.transform.position.y + _heightFXAdjustment, caster.transform.position.z);

                //Only once we make the callback after the FX
                if (!aux) {
                    fx.GetComponent<FXController>().SetUp(SkillFXFinishedEmmitingCallBack);
                    aux = true;
                }

                fx.SetActive(true);

                fx.GetComponent<FXController>().InitFX();
                projectileController.target = receiver;
            }
            else {
                //It belongs to the fx of the passives, masters or leaders, so we just launch the projectile to the specified row with no caster
                fx.GetComponent<FXController>().SetUp(SkillFXFinishedEmmitingCallBack);
                fx.SetActive(true);
                fx.GetComponent<FXController>().InitFX();
            }

            //Projectile FXs
            if (receiver != null) {
                Vector3 place = new Vector3(receiver.transform.position.x, receiver.transform.position.y, receiver.transform.position.z);
                // The jump completion forces a collision only if the projectile has not already
                // hit something, so the impact fires exactly once.
                fx.transform.DOJump(place, 1f, 1, jumpTime, false)
					.OnComplete(() => {
						if (!projectileController.hasCollided) {
							fx.GetComponent<ProjectileScript>().Collision();
						}
					});
            }
            else {
                Vector3 rowPlace = new Vector3();
                projectileController.isArea = true;
                // One tween per row runs on the same object. With two rows, both jumps drive the
                // same transform at once, and both completions check hasCollided.
                for (int a = 0; a < affectedRows.Count; a++) {

                    switch (affectedRows[a]) {
                        case E_Row.RIVAL_FIELD:
                            rowPlace = _rivalRowAreaPos;
                            break;
                        case E_Row.LOCAL_FIELD:
                            rowPlace = _localRowAreaPos;
                            break;
                    }

                    fx.transform.DOJump(rowPlace, 1f, 1, jumpTime, false)
						.OnComplete(() => {
							if (!projectileController.hasCollided) {
								fx.GetComponent<ProjectileScript>().Collision();
							}
						});
                }
            }
        }
        else {//If not pool created, we must callback the instruction to continue, it means when in editor you press next instructions it has to call the callback, otherwise it'll
              //be blocked
            if (SkillFXFinishedEmmitingCallBack != null) SkillFXFinishedEmmitingCallBack();
        }
    }

    //------------ FX PREDICTOR FUNCTIONS -----------------
    public void ShowPredictor(E_Row row, string predictorFX = "PredictorFX") {
        List<GameObject> poolList;
        GameObject go;
        if (_skillsFXPools.ContainsKey(predictorFX)) {
            _skillsFXPools.TryGetValue(predictorFX, out poolList);
            go = FindFreeFXInExistingPool(predictorFX, "Auras", poolList);
        }
        else {
            //if the object isn't in the pool create the object and set in the pool
            go = CreateNewPoolAndInstantiateFX(predictorFX, "Auras");
        }

        if (go != null) {
            if (row == E_Row.LOCAL_FIELD) {
                go.transform.position = _localRowAreaPos;
            }
            else if (row == E_Row.RIVAL_FIELD) {
                go.transform.position = _rivalRowAreaPos;
            }

            ParticleSystem.MainModule psmain = go.GetComponent<ParticleSystem>().main;
            // The predictor loops until HideFXPredictor deactivates it, so it is never returned to
            // the pool on its own.
            psmain.loop = true;

            go.transform.DOLocalMoveY(_heightFXAdjustmentBelow, 0.1f, false);

            go.SetActive(true);
            go.GetComponent<FXController>().InitFX();
        }
    }

    public void HideFXPredictor(string predictorFX = "PredictorFX") {
        List<GameObject> poolList;

        GameObject go = null;
        if (_skillsFXPools.ContainsKey(predictorFX)) {
            _skillsFXPools.TryGetValue(predictorFX, out poolList);
            // Index 0 is the first object created for this name. Only that instance is hidden,
            // even if extra predictors were pulled from the pool.
            go = poolList[0]; //Hide the initial predictor fx, it will always be created on init so we can use the index 0
        }

        if (go != null) go.SetActive(false);
    }

    //------------ AURA FUNCTIONS -----------------
    public void ShowSkillFXArea(string nameFX, List<E_Row> affectedRows, System.Action SkillFXFinishedEmmitingCallBack = null) {
        if (nameFX == string.Empty) {
            nameFX = "Bomb";
        }

        float height = 0;
        bool changeHeightFXOnce = false;
        // "Charge" effects sit above the row. All others sink below the tiles so particles don't
        // cover the cards.
        if (nameFX.ToUpper().Contains("CHARGE")) {
            height = 0.5f;
        }
        else {
            height = _heightFXAdjustmentBelow;
        }

        for (int a = 0; a < affectedRows.Count; a++) {
            E_Row row = affectedRows[a];

            Vector3 realPos = Vector3.zero;
            switch (row) {
                case E_Row.RIVAL_FIELD:
                    realPos = _rivalRowAreaPos;
                    break;
                case E_Row.LOCAL_FIELD:
                    realPos = _localRowAreaPos;
                    break;
            }

            List<GameObject> poolList;
            GameObject go;
            if (_skillsFXPools.ContainsKey(nameFX)) {
                _skillsFXPools.TryGetValue(nameFX, out poolList);
                go = FindFreeFXInExistingPool(nameFX, "Auras", poolList);
            }
            else {
                //If we are here maybe we haven't created the pool list or the object isn't there
                go = CreateNewPoolAndInstantiateFX(nameFX, "Auras");
            }

            if (go != null) {
                go.transform.position = realPos;

                //We must put the FXs below the tiles to avoid that the particle overlays the cards, so we move it down
                go.transform.DOLocalMoveY(height, 0.1f, false);

                //We callback only for the first FX created
                if (!changeHeightFXOnce) {
                    go.GetComponent<FXController>().SetUp(SkillFXFinishedEmmitingCallBack);
                    changeHeightFXOnce = true;
                }

                go.SetActive(true);
                go.GetComponent<FXController>().InitFX();
            }
            else if (!changeHeightFXOnce) {
                changeHeightFXOnce = true;
                if (SkillFXFinishedEmmitingCallBack != null) SkillFXFinishedEmmitingCallBack();
            }
        }
    }

     //------------ SPECIFIED FUNCTIONS -----------------
    public void ShowSkillFXTarget(string nameFX, CardController caster, CardController receiver, System.Action SkillFXFinishedEmmitingCallBack, float heightAdjust = 0f, bool isCastedArea = false,List<E_Row> affectedRows=null) {
        if (nameFX == string.Empty) {
            nameFX = "Bomb";
        }

        float offset = 0.05f;
        float offsetZ = 0.075f;

        List<GameObject> poolList;
        GameObject go;
        if (_skillsFXPools.ContainsKey(nameFX)) {
            _skillsFXPools.TryGetValue(nameFX, out poolList);
            go = FindFreeFXInExistingPool(nameFX, "Auras", poolList);
        }
        else {
            //If we are here maybe we haven't created the pool list or the object isn't there
            go = CreateNewPoolAndInstantiateFX(nameFX, "Auras");
        }

        // Overwrites the heightAdjust argument in every case, so the passed value has no effect.
        if (nameFX.ToUpper().Contains("CHARGE")) {
            heightAdjust = 0.5f;
        }
        else {
            heightAdjust = _heightFXAdjustmentBelow;
        }

        if (go != null) {
            FXController controller = go.GetComponent<FXController>();

            if (receiver != null) {
                //POSITION "FOLLOWS"
                go.transform.position = new Vector3(receiver.transform.position.x + offset, receiver.transform.position.y + heightAdjust, receiver.transform.position.z + offsetZ);
            }
            else {
                //POSITION "FOLLOWS"
                go.transform.position = new Vector3(caster.transform.position.x + offset, caster.transform.position.y + heightAdjust, caster.transform.position.z + offsetZ);
            }

            if (isCastedArea) {
                controller.isAreaExplosion = true;
                controller.affectedRows = affectedRows;
            }
            controller.SetUp(SkillFXFinishedEmmitingCallBack);
            go.SetActive(true);
            controller.InitFX();
        }
        else {
            // Fires the callback directly when the effect can't be created, so the caller still
            // continues.
            if (SkillFXFinishedEmmitingCallBack != null) SkillFXFinishedEmmitingCallBack();
        }
    }

    public void showCastedArea(GameObject fx, List<E_Row> affectedRows, System.Action SkillFXFinishedEmmitingCallBack=null) {
        string name = fx.name.Replace("(Clone)", string.Empty);
        // Reuses the instance's name as the pool key, without any "(Clone)" suffix.
        Instance.ShowSkillFXArea(name, affectedRows, SkillFXFinishedEmmitingCallBack);

    }
    // ------------- SPLASH FUNCTIONS -----------------
    public void ShowSplashFX(CardController damagedCard, int power) {
        bool ready = false; int cont = 0;

        // This field is shared across methods and each one overwrites it before use, so set it
        // again in any new method rather than relying on the last value.
        _heightFXAdjustment = 0.6f;

        System.Collections.Generic.List<UnityEngine.GameObject> existingPool;

        // Zero power counts as a heal, so a zero-power hit shows the heal splash.
        if (power < 0) {
            existingPool = _damageSplashFXPool;
        }
        else {
            existingPool = _healSplashFXPool;
        }

        // Takes the first inactive splash. If all 18 are active, nothing is shown and the call
        // returns silently; the splash pools never grow.
        while (!ready && cont < existingPool.Count) { //Checking or the first available not active splash obj to animate
            if (!existingPool[cont].activeInHierarchy) {

                //POSITION "FOLLOWS"
                Vector3 pos = new Vector3(damagedCard.transform.position.x, damagedCard.transform.position.y + _heightFXAdjustment, damagedCard.transform.position.z);
                existingPool[cont].transform.position = pos;

                // The duration scales with the app-wide animation multiplier, so 2 seconds at a
                // multiplier of 0.5 plays for 1 second.
                existingPool[cont].GetComponent<SplashDamageFX>().Activate(_damageSplashFXDuration * welvalin.util.Singleton<AppLauncher>.instance.TimeMultiplierForAnimations, power);
                ready = true;
            }
            cont++;
        }
    }

    //------------ FX FUNCTIONS -----------------
    public void ShowPlacementFX(CardController placedCard, E_CardType type, string nameFX = "AuraPlaceCard") {

        // Attribute effects are turned on only for the default placement aura and only on field
        // rows.
        if (nameFX == "AuraPlaceCard") {
            if (placedCard.GetRow() == E_Row.LOCAL_FIELD || placedCard.GetRow() == E_Row.RIVAL_FIELD) {
                placedCard.ActiveAllAttributesFX();
            }
        }

        List<GameObject> poolList;
        GameObject go;
        if (_skillsFXPools.ContainsKey(nameFX)) {
            _skillsFXPools.TryGetValue(nameFX, out poolList);
            go = FindFreeFXInExistingPool(nameFX, "Auras", poolList);
        }
        else {
            //If we are here maybe we haven't created the pool list or the object isn't there
            go = CreateNewPoolAndInstantiateFX(nameFX, "Auras");
        }

        if (go != null) {
            go.transform.position = new Vector3(placedCard.transform.position.x, placedCard.transform.position.y + _heightFXAdjustmentBelow, placedCard.transform.position.z);

            go.SetActive(true);
            go.GetComponent<FXController>().InitFX();
        }
    }

    public GameObject ShowImpactProj(Transform place, Vector3 vector, string nameFX = "FireImpact", System.Action SkillFXFinishedEmmitingCallBack = null, bool isArea=false) {
        List<GameObject> poolList;
        GameObject go;

        bool aux = false;

        string path;
        if (!isArea) path = "Projectiles";
        else path = "Auras";

        if (_skillsFXPools.ContainsKey(nameFX)) {
            _skillsFXPools.TryGetValue(nameFX, out poolList);
            go = FindFreeFXInExistingPool(nameFX, path, poolList);
        }
        else {
            //If we are here maybe we haven't created the pool list or the object isn't there
            go = CreateNewPoolAndInstantiateFX(nameFX, path);
        }

        _heightFXAdjustment = 1f;

        if (go != null) {
            go.transform.position = new Vector3(place.position.x, place.position.y + _heightFXAdjustment, place.position.z);
            // Rotates the effect's up axis to point along the impact vector.
            go.transform.rotation = Quaternion.FromToRotation(Vector3.up, vector); //Fix rotation direction with vector direction

            //Only once we make the callback after the FX
            if (!aux) {
                go.GetComponent<FXController>().SetUp(SkillFXFinishedEmmitingCallBack);
                aux = true;
            }
            go.SetActive(true);

            go.GetComponent<FXController>().InitFX();
        }
        return go;
    }

    public GameObject ShowProjectile(Transform place, string nameFX = "FireProjectile", System.Action SkillFXFinishedEmmitingCallBack = null) {
        List<GameObject> poolList;
        GameObject go;

        bool aux = false;

        if (_skillsFXPools.ContainsKey(nameFX)) {
            _skillsFXPools.TryGetValue(nameFX, out poolList);
            go = FindFreeFXInExistingPool(nameFX, "Projectiles", poolList);
        }
        else {
            //If we are here maybe we haven't created the pool list or the object isn't there
            go = CreateNewPoolAndInstantiateFX(nameFX, "Projectiles");
        }

        if (go != null) {
            go.transform.position = new Vector3(place.position.x, place.position.y, place.position.z);

            //Only once we make the callback after the FX
            if (!aux) {
                go.GetComponent<FXController>().SetUp(SkillFXFinishedEmmitingCallBack);
                aux = true;
            }
            go.SetActive(true);

            go.GetComponent<FXController>().InitFX();
        }
        return go;
    }

    public void configureShader(CardUI card, E_DissolveShadersPresets shader) {
        Material[] _materials = card.GetComponentsInChildren<Renderer>().SelectMany(r => r.materials).ToArray();
        // Only this card's materials are kept, so the preset is applied to them alone.
        mats.Clear();
        foreach (Material mat in _materials) { mats.Add(mat); }
        // The enum name is appended with no separator after "Shaders".
        Material preset = Resources.Load<Material>("Prefabs/SkillsFX/Shaders" + shader.ToString());

        for (int i = 0; i < mats.Count; i++) {
            // Copies the material's own texture into the preset first, so
            // CopyPropertiesFromMaterial keeps each material's texture.
            preset.mainTexture = mats[i].mainTexture;
            (mats[i]).CopyPropertiesFromMaterial(preset);
        }
    }

    //------------ FX FUNCTIONS UTILS -----------------
    private GameObject FindFreeFXInExistingPool(string FXname, string FXfolder, List<GameObject> poolFXList) {
        int cont = 0; bool ready = false;

        while (!ready && cont < poolFXList.Count) { //Checking or the first available not active splash obj to animate
            if (!poolFXList[cont].gameObject.activeInHierarchy) {
                ready = true;
            }
            cont++;
        }

        //We return if ready +1 [If the loop exit with ready == true, cont = i+1) or add a new object to the pool
        if (ready) {
            // When ready is set, cont has already been incremented past the match, so cont - 1 is
            // the free object's index.
            return poolFXList[cont - 1];
        }
        else {
            GameObject go = null;
            // If the prefab cannot be loaded, this returns null and nothing is added to the pool.
            // Callers treat null as "show nothing".
            try { // Excpetion created for control the FX effects without "FX" in the name (Tooltip system generates Partical effects without name) 
                go = Instantiate(Resources.Load("Prefabs/SkillsFX/" + FXfolder + "/" + FXname)) as GameObject;
                go.transform.parent = _particleFXPoolGO.transform;
                poolFXList.Add(go);
            }
            catch (System.Exception) {
            }
            return go;
        }
    }

    private GameObject CreateNewPoolAndInstantiateFX(string FXname, string FXfolder) {
        GameObject go = null;
        // The pool is registered only after the instantiate succeeds, so a bad name adds no key
        // and is retried, and logged, on every call.
        try { // Excpetion created for control the FX effects without "FX" in the name (Tooltip system generates Partical effects without name) 
            go = Instantiate(Resources.Load("Prefabs/SkillsFX/" + FXfolder + "/" + FXname)) as GameObject;
            List<GameObject> poolList = new List<GameObject>();
            poolList.Add(go);
            go.transform.parent = _particleFXPoolGO.transform;
            _skillsFXPools.Add(FXname, poolList);
        }
        catch (System.Exception) {
            Debug.LogError("CANNOT CREATE FX OBJECT FROM POOL, INCORRECT= " + FXname + " from folder "+FXfolder);
        }
        return go;
    }

    private GameObject deactivateFromPool(string FXname, string FXfolder, List<GameObject> poolFXList, CardController disableTarget) {
        int cont = 0; bool ready = false;

        while (!ready && cont < poolFXList.Count) { //Checking for the first active obj that belongs to the target card

            // Matches by the card the controller was set up with, so only a glow started for this
            // card is hidden.
            if (poolFXList[cont].gameObject.activeInHierarchy && poolFXList[cont].GetComponent<FXController>().Card == disableTarget.cardUIReadOnly) {
                ready = true;
            }
            cont++;
        }

        //We return if ready +1 [If the loop exit with ready == true, cont = i+1) or add a new object to the pool
        if (ready) {
            return poolFXList[cont - 1].gameObject;
        }
        else {
            GameObject go = null;
            try { // Excpetion created for control the FX effects without "FX" in the name (Tooltip system generates Partical effects without name) 
                go = Instantiate(Resources.Load("Prefabs/SkillsFX/" + FXfolder + "/" + FXname)) as GameObject;
                go.transform.parent = _particleFXPoolGO.transform;
                poolFXList.Add(go);
            }
            catch (System.Exception) {
                Debug.LogError("CANNOT CREATE FX OBJECT FROM POOL, INCORRECT");
            }
            return go;
        }
    }
}
