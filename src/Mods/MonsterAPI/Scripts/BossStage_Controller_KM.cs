/*
 * Runs a four-stage boss fight as a status effect placed on a boss character. On a fixed polling
 * interval it reads the boss's health fraction, and once that fraction falls to the next
 * configured threshold it moves the fight forward by one stage. A stage swaps the boss's stage
 * status effect for the next one and shows a centre message. It can also spawn a ring of monsters
 * and a ring of physics-driven objects around the boss. Each spawned object gets a
 * BossStage_Object_KM component carrying m_uniqueID, and the end step uses that ID to find and
 * destroy this fight's spawns. The private iStageCount is the only progress state, so the stages
 * always run in order from first to fourth, then on to the end-of-timer step.
 */
using BepInEx;
using UnityEngine;

namespace IxmeLix {
    /// <summary>
    /// Each of the four stages is configured by its own parallel group of fields: health threshold,
    /// status effect, monster wave, boss effect and force range. Each case of UpdateStatusEffect
    /// reads exactly one group. The cases share no helper method, so changing how a stage behaves
    /// means editing that stage's own case, and usually the other three as well.
    /// </summary>
    public class BossStage_Controller_KM : StatusEffect
    {

        /// <summary>
        /// Written into every object this controller spawns. Cleanup destroys only
        /// BossStage_Object_KM instances whose m_spawnedUniqueID equals this value, so two fights
        /// configured with the same ID would remove each other's spawns.
        /// </summary>
        [Header("__Boss Stage Controller__")]
        public int m_uniqueID;
        /// <summary>
        /// Shown centre-screen when a non-Player boss is scheduled for destruction in the end step;
        /// an empty string suppresses it.
        /// </summary>
        public string m_youLostMessage;
        /// <summary>
        /// Read only in the end step, after all four stages have fired.
        /// </summary>
        public bool m_killBossAtEndOfTimer;
        /// <summary>
        /// Read only in the end step; enables the scan that destroys this fight's tagged spawns
        /// after a delay.
        /// </summary>
        public bool m_removeAddsAtEndOfTimer;
        /// <summary>
        /// Seconds between health checks. Stages change only at these checks, and by at most one
        /// stage per check. With the default of 60, a boss knocked from full health to 10% still
        /// needs four checks, roughly four minutes, to reach stage four, because each check only
        /// tests the current stage's threshold.
        /// </summary>
        public float m_checkHealthInterval = 60f;


        /// <summary>
        /// Shown when stage one fires; an empty string skips the message.
        /// </summary>
        [Header("Stage One")]
        public string m_stageOneStartMessage;
        public Sprite m_stageOneIcon;
        /// <summary>
        /// Added to the boss when stage one fires, and removed again when stage two fires if the
        /// boss still has it.
        /// </summary>
        public StatusEffect m_firstStatusEffect;
        /// <summary>
        /// Compared with GetHealthPercentage() using &lt;=, so a value of exactly 0.8 triggers the
        /// stage. The defaults step down by 0.2 per stage. A threshold set higher than the previous
        /// stage's fires on the very next check after that stage.
        /// </summary>
        public float m_firstHealthPercent = 0.8f;

        /// <summary>
        /// When disabled, the stage spawns no monsters but still swaps status effects and advances.
        /// </summary>
        [Header("Stage One - Monster Wave")]
        public bool m_enableFirstWave;
        public GameObject m_firstWaveMonster;
        /// <summary>
        /// Together with the max, this forms an inclusive range drawn with Random.Range(min, max +
        /// 1). For example, 2 and 4 yields 2, 3 or 4 monsters; equal values give exactly that
        /// count, and 0 spawns none.
        /// </summary>
        public int m_firstWaveMinToSpawn;
        public int m_firstWaveMaxToSpawn;
        /// <summary>
        /// Radius of the horizontal disc around the boss's current position in which each monster
        /// is placed independently.
        /// </summary>
        public float m_firstWaveSpawnRadius;
        /// <summary>
        /// When set, the spawn height is replaced by ZoneSystem's solid height at that X/Z before
        /// the offset is added.
        /// </summary>
        public bool m_firstWaveSnapToTerrain;
        /// <summary>
        /// Added after any terrain snap. Without snapping, the monster starts at the boss's own
        /// height plus this offset.
        /// </summary>
        public float m_firstWaveSpawnGroundOffset;

        [Header("Stage One - Boss Effect")]
        public bool m_enableFirstBossEffect;
        public GameObject m_firstBossEffect;
        public float m_firstBossEffectRadius;
        public int m_firstBossEffectMinAmount;
        public int m_firstBossEffectMaxAmount;
        /// <summary>
        /// Used only when the manual vector flag is off. It pushes each rigidbody effect with an
        /// impulse toward the boss's position.
        /// </summary>
        public bool m_firstBossEffectMoveTowardBoss;
        /// <summary>
        /// Marks the spawned object's BossStage_Object_KM with m_healsBoss.
        /// </summary>
        public bool m_firstBossEffectHealsBoss;
        /// <summary>
        /// Sets m_killSelf, but only when the heals flag is also set; on its own it has no effect.
        /// </summary>
        public bool m_destroyFirstBossEffectAfterHealingBoss;
        /// <summary>
        /// Gives each effect a random yaw. As the last fallback in the force choice, it also pushes
        /// the effect along its own forward axis.
        /// </summary>
        public bool m_firstBossEffectRandomStartMovement;
        /// <summary>
        /// Takes precedence over both the move-toward-boss and the random-movement pushes. The
        /// vector below is applied with ForceMode.Force instead of as an impulse.
        /// </summary>
        public bool m_manuallySetFirstBossEffectVector3;
        /// <summary>
        /// Scaled by the stage's rolled force power and by Time.fixedDeltaTime before it is
        /// applied.
        /// </summary>
        public Vector3 m_firstBossEffectAddForceVector3;

        [Header("Stage One - Boss Effect - Manual Settings")]
        public int m_firstBossEffectForcePowerMin = 1;
        public int m_firstBossEffectForcePowerMax = 5;

        [Header("Stage Two")]
        public string m_stageTwoStartMessage;
        public Sprite m_stageTwoIcon;
        /// <summary>
        /// Added when stage two fires, replacing the first effect; removed again when stage three
        /// fires if still present.
        /// </summary>
        public StatusEffect m_secondStatusEffect;
        /// <summary>
        /// Must be reached after stage one has fired, since case 1 is only tested once iStageCount
        /// is 1.
        /// </summary>
        public float m_secondHealthPercent = 0.6f;

        [Header("Stage Two - Monster Wave")]
        public bool m_enableSecondWave;
        public GameObject m_secondWaveMonster;
        public int m_secondWaveMinToSpawn;
        public int m_secondWaveMaxToSpawn;
        public float m_secondWaveSpawnRadius;
        public bool m_secondWaveSnapToTerrain;
        public float m_secondWaveSpawnGroundOffset;

        [Header("Stage Two - Boss Effect")]
        public bool m_enableSecondBossEffect;
        public GameObject m_secondBossEffect;
        public float m_secondBossEffectRadius;
        public int m_secondBossEffectMinAmount;
        public int m_secondBossEffectMaxAmount;
        public bool m_secondBossEffectMoveTowardBoss;
        public bool m_secondBossEffectRandomStartMovement;
        public bool m_secondBossEffectHealsBoss;
        public bool m_destroySecondBossEffectAfterHealingBoss;
        public bool m_manuallySetSecondBossEffectVector3;
        public Vector3 m_secondBossEffectAddForceVector3;

        [Header("Stage Two - Boss Effect - Manual Settings")]
        public int m_secondBossEffectForcePowerMin = 1;
        public int m_secondBossEffectForcePowerMax = 5;

        [Header("Stage Three")]
        public string m_stageThreeStartMessage;
        public Sprite m_stageThreeIcon;
        /// <summary>
        /// Added at stage three and removed when stage four fires, if the boss still has it.
        /// </summary>
        public StatusEffect m_thirdStatusEffect;
        public float m_thirdHealthPercent = 0.4f;

        [Header("Stage Three - Monster Wave")]
        public bool m_enableThirdWave;
        public GameObject m_thirdWaveMonster;
        public int m_thirdWaveMinToSpawn;
        public int m_thirdWaveMaxToSpawn;
        public float m_thirdWaveSpawnRadius;
        public bool m_thirdWaveSnapToTerrain;
        public float m_thirdWaveSpawnGroundOffset;

        [Header("Stage Three - Boss Effect")]
        public bool m_enableThirdBossEffect;
        public GameObject m_thirdBossEffect;
        public float m_thirdBossEffectRadius;
        public int m_thirdBossEffectMinAmount;
        public int m_thirdBossEffectMaxAmount;
        public bool m_thirdBossEffectMoveTowardBoss;
        public bool m_thirdBossEffectRandomStartMovement;
        public bool m_thirdBossEffectHealsBoss;
        public bool m_destroyThirdBossEffectAfterHealingBoss;
        public bool m_manuallySetThirdBossEffectVector3;
        public Vector3 m_thirdBossEffectAddForceVector3;

        [Header("Stage Three - Boss Effect - Manual Settings")]
        public int m_thirdBossEffectForcePowerMin = 1;
        public int m_thirdBossEffectForcePowerMax = 5;

        [Header("Stage Four")]
        public string m_stageFourStartMessage;
        public Sprite m_stageFourIcon;
        /// <summary>
        /// Added at stage four; nothing in this class removes it afterwards.
        /// </summary>
        public StatusEffect m_fourthStatusEffect;
        /// <summary>
        /// The last threshold. After it fires, the controller moves on to the end-of-timer step.
        /// </summary>
        public float m_fourthHealthPercent = 0.2f;

        [Header("Stage Four - Monster Wave")]
        public bool m_enableFourthWave;
        public GameObject m_fourthWaveMonster;
        public int m_fourthWaveMinToSpawn;
        public int m_fourthWaveMaxToSpawn;
        public float m_fourthWaveSpawnRadius;
        public bool m_fourthWaveSnapToTerrain;
        public float m_fourthWaveSpawnGroundOffset;

        [Header("Stage Four - Boss Effect")]
        public bool m_enableFourthBossEffect;
        public GameObject m_fourthBossEffect;
        public float m_fourthBossEffectRadius;
        public int m_fourthBossEffectMinAmount;
        public int m_fourthBossEffectMaxAmount;
        public bool m_fourthBossEffectMoveTowardBoss;
        public bool m_fourthBossEffectRandomStartMovement;
        public bool m_fourthBossEffectHealsBoss;
        public bool m_destroyFourthBossEffectAfterHealingBoss;
        public bool m_manuallySetFourthBossEffectVector3;
        public Vector3 m_fourthBossEffectAddForceVector3;

        [Header("Stage Four - Boss Effect - Manual Settings")]
        public int m_fourthBossEffectForcePowerMin = 1;
        public int m_fourthBossEffectForcePowerMax = 5;

        /// <summary>
        /// Passed as the margin argument to ZoneSystem.GetSolidHeight whenever a monster wave snaps
        /// to terrain.
        /// </summary>
        public int m_getSolidHeightMargin = 1000;
        /// <summary>
        /// Played at each spawned monster's position and rotation; boss effects do not trigger it.
        /// </summary>
        public EffectList m_spawnEffect = new EffectList();
        [Header("Shared Settings")]
        public bool m_alertSpawnedCreatures;

        /// <summary>
        /// Overwritten with the asset's name in OnEnable, so any inspector value is lost. CanAdd
        /// uses it to stop a second copy of this effect from being added to the same character.
        /// </summary>
        public string m_prefabNameOfThisScriptableObject;
        /// <summary>
        /// Accumulates time toward the next repeat message. It is reset to zero on each message, so
        /// any overshoot is dropped.
        /// </summary>
        private float m_msgTimerRepeate;
        /// <summary>
        /// Seconds accumulated since the last health check.
        /// </summary>
        private float m_addTimer;
        private float m_HealthPercent;
        private int m_statusEffectHash;
        private int m_removeStatusEffectHash;
        /// <summary>
        /// Values 0 to 3 index the next stage to test; 4 means all stages have fired and only the
        /// end step runs.
        /// </summary>
        private int iStageCount = 0;
        /// <summary>
        /// Scratch position, reset to the boss's position at each check and then overwritten for
        /// every object spawned.
        /// </summary>
        private Vector3 vSpawnPoint;
        private Quaternion quaternion;
        /// <summary>
        /// Each of these four values is rolled once when its stage fires and then used for every
        /// effect that stage spawns.
        /// </summary>
        private int iForcePowerFirstEffect;
        private int iForcePowerSecondEffect;
        private int iForcePowerThirdEffect;
        private int iForcePowerFourthEffect;
        private string sStatusEffect;
        /// <summary>
        /// Serves two purposes: it is the remaining-lifetime window that opens the end step, and
        /// the delay in seconds passed to every Object.Destroy there.
        /// </summary>
        private readonly float fEndCounter = 60f;


        public void OnEnable()
        {
            // Records the asset's own name so the duplicate check in CanAdd has something to
            // compare against.
            m_prefabNameOfThisScriptableObject = name;
        }

        /// <summary>
        /// Rejects a character that already has a status effect under this asset's name, or whose
        /// Humanoid is not flagged as a boss. Only after both checks pass does it defer to the base
        /// class rules.
        /// </summary>
        public override bool CanAdd(Character character)
        {
            if (character.GetSEMan().HaveStatusEffect(m_prefabNameOfThisScriptableObject))
            {
                return false;
            }
            if (!character.GetComponent<Humanoid>().m_boss)
            {
                return false;
            }
            return base.CanAdd(character);
        }
        public override void Setup(Character character)
        {
            // Adds nothing of its own; all setup comes from the base status effect.
            base.Setup(character);
        }

        public override void UpdateStatusEffect(float dt)
        {
            // Runs the base update first, then two independent timers: one for the repeat message
            // and one for the health check.
            base.UpdateStatusEffect(dt);
            // Repeats only when the interval is positive and there is a message. With an interval
            // of 10, a frame that pushes the timer to 10.3 sends the message, and the next message
            // waits another full 10 seconds.
            if (m_repeatInterval > 0f && !string.IsNullOrEmpty(m_repeatMessage))
            {
                m_msgTimerRepeate += dt;
                if (m_msgTimerRepeate > m_repeatInterval)
                {
                    m_msgTimerRepeate = 0f;
                    m_character.Message(m_repeatMessageType, m_repeatMessage);
                }
            }
            m_addTimer += dt;
            // Uses a strict comparison, so a check happens once more than m_checkHealthInterval
            // seconds have accumulated.
            if (m_addTimer > m_checkHealthInterval)
            {
                // Health is sampled once per check, and every branch below uses this single
                // snapshot.
                m_HealthPercent = m_character.GetHealthPercentage();
                vSpawnPoint = m_character.transform.position;
                m_addTimer = 0f;
                // Only the case for the current stage is tested. If health is below several
                // thresholds at once, the remaining stages fire on later checks, one per check.
                switch (iStageCount)
                {
                    case 0:
                        if (m_HealthPercent <= m_firstHealthPercent)
                        {
                            // An empty string skips the message.
                            if (m_stageOneStartMessage != "")
                            {
                                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, m_stageOneStartMessage);
                            }
                            // The stage's status effect is added to the boss by its name hash.
                            m_statusEffectHash = m_firstStatusEffect.NameHash();
                            m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true);
                            // Rolled once for the whole stage. Random.Range with int arguments
                            // excludes its upper bound, so the +1 makes the max reachable; the
                            // defaults 1 and 5 yield 1 to 5.
                            iForcePowerFirstEffect = Random.Range(m_firstBossEffectForcePowerMin, m_firstBossEffectForcePowerMax + 1);

                            // monsters
                            if (m_enableFirstWave)
                            {
                                // Inclusive count, for the same reason as the force roll; min 0
                                // with max 0 spawns nothing.
                                int iAmountToSpawn = Random.Range(m_firstWaveMinToSpawn, m_firstWaveMaxToSpawn + 1);
                                for (int i = 0; i < iAmountToSpawn; i++)
                                {
                                    Vector3 circle = m_character.transform.position;
                                    // insideUnitCircle returns a point within the unit disc.
                                    // Scaled by the radius and mapped onto X and Z, a value of
                                    // (0.5, -0.2) with a radius of 10 puts the monster 5 units
                                    // along +X and 2 along -Z from the boss.
                                    Vector2 insideUnitCircle = Random.insideUnitCircle * m_firstWaveSpawnRadius;
                                    vSpawnPoint = circle + new Vector3(insideUnitCircle.x, 0f, insideUnitCircle.y);
                                    if (m_firstWaveSnapToTerrain)
                                    {
                                        // The solid height at that X/Z replaces the boss's height,
                                        // so monsters spawn on the ground rather than at the
                                        // boss's level.
                                        ZoneSystem.instance.GetSolidHeight(vSpawnPoint, out float height, m_getSolidHeightMargin);
                                        vSpawnPoint.y = height;
                                    }
                                    vSpawnPoint.y += m_firstWaveSpawnGroundOffset;
                                    // Spawned with identity rotation, then tagged with the marker
                                    // component and this fight's ID so the end step can find it.
                                    GameObject _monster = Object.Instantiate(m_firstWaveMonster, vSpawnPoint, Quaternion.identity);
                                    _monster.AddComponent(typeof(BossStage_Object_KM));
                                    _monster.GetComponent<BossStage_Object_KM>().m_spawnedUniqueID = m_uniqueID;
                                    // Handles monster prefabs that are projectiles by calling
                                    // Setup with the boss as the first argument and a zero
                                    // velocity.
                                    Projectile _Projectile = _monster.GetComponent<Projectile>();
                                    if (_Projectile)
                                    {
                                        _Projectile.Setup(m_character, Vector3.zero, -1f, null, null, null);
                                    }
                                    BaseAI _BaseAi = _monster.GetComponent<BaseAI>();
                                    // Alert is called only when the spawned object has a BaseAI
                                    // and m_alertSpawnedCreatures is set.
                                    if (_BaseAi)
                                    {
                                        if (m_alertSpawnedCreatures)
                                        {
                                            _BaseAi.Alert();
                                        }
                                    }
                                    m_spawnEffect.Create(_monster.transform.position, _monster.transform.rotation);
                                }
                            }

                            // boss effect
                            if (m_enableFirstBossEffect)
                            {
                                // Boss effect count uses the same inclusive range rule as the wave
                                // count.
                                int iAmountToSpawn = Random.Range(m_firstBossEffectMinAmount, m_firstBossEffectMaxAmount + 1);
                                for (int i = 0; i < iAmountToSpawn; i++)
                                {

                                    Vector3 circle = m_character.transform.position;
                                    Vector2 insideUnitCircle = Random.insideUnitCircle * m_firstBossEffectRadius;
                                    // The same disc placement as the wave, but with no terrain
                                    // snap, so the Y coordinate stays equal to the boss's current
                                    // height.
                                    vSpawnPoint = circle + new Vector3(insideUnitCircle.x, 0f, insideUnitCircle.y);
                                    if (!m_firstBossEffectRandomStartMovement)
                                    {
                                        quaternion = Quaternion.identity;
                                    }
                                    else
                                    {
                                        // The upper bound is exclusive, so the yaw is a whole
                                        // degree from -359 to 358; transform.forward then points
                                        // in a random horizontal direction.
                                        int iRandom = Random.Range(-359, 359);
                                        quaternion = Quaternion.Euler(0, iRandom, 0);
                                    }
                                    GameObject _effect = Object.Instantiate(m_firstBossEffect, vSpawnPoint, quaternion);
                                    _effect.AddComponent(typeof(BossStage_Object_KM));
                                    // Tagged like the wave monsters, so the end step removes these
                                    // effects as well.
                                    _effect.GetComponent<BossStage_Object_KM>().m_spawnedUniqueID = m_uniqueID;
                                    if (m_firstBossEffectHealsBoss)
                                    {
                                        _effect.GetComponent<BossStage_Object_KM>().m_healsBoss = true;
                                        // killSelf is set only inside the heals branch; without
                                        // healing it stays unset.
                                        if (m_destroyFirstBossEffectAfterHealingBoss)
                                        {
                                            _effect.GetComponent<BossStage_Object_KM>().m_killSelf = true;
                                        }
                                    }
                                    Rigidbody _rigidbody = _effect.GetComponent<Rigidbody>();
                                    // Only prefabs with a Rigidbody are pushed; any other effect
                                    // simply stays where it spawned.
                                    if (_rigidbody)
                                    {
                                        // Exactly one push is applied, in this priority order: the
                                        // manual vector, then toward the boss, then along the
                                        // random forward axis. If none apply, the effect gets no
                                        // push.
                                        if (m_manuallySetFirstBossEffectVector3)
                                        {
                                            // With a manual vector of (0, 10, 0), a force power of
                                            // 3 and a fixedDeltaTime of 0.02, the applied force is
                                            // (0, 0.6, 0).
                                            _rigidbody.AddForce(m_firstBossEffectAddForceVector3 * iForcePowerFirstEffect * Time.fixedDeltaTime, ForceMode.Force);
                                        }
                                        else if (m_firstBossEffectMoveTowardBoss)
                                        {
                                            // The effect was placed at the boss's height, so this
                                            // direction is horizontal. With a radius of 0, the
                                            // effect sits on the boss, the normalized difference
                                            // is the zero vector, and no push is applied.
                                            Vector3 velocity = (m_character.transform.position - _effect.transform.position).normalized;
                                            _rigidbody.AddForce(velocity * iForcePowerFirstEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                        else if (m_firstBossEffectRandomStartMovement)
                                        {
                                            // Uses the random yaw chosen above, so each effect
                                            // drifts outward in its own direction.
                                            _rigidbody.AddForce(_effect.transform.forward * iForcePowerFirstEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                    }
                                }
                            }

                            // The stage advances only after its threshold has been met; a check
                            // above the threshold leaves iStageCount unchanged.
                            iStageCount += 1;
                        }
                        break;
                    // Follows the stage-one sequence using the stage-two fields. It first removes
                    // stage one's status effect if the boss still carries it.
                    case 1:
                        if (m_HealthPercent <= m_secondHealthPercent)
                        {
                            if (m_stageTwoStartMessage != "")
                            {
                                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, m_stageTwoStartMessage);
                            }
                            // Presence is checked by the effect's name, then removal uses its name
                            // hash; if the effect has already expired, the removal is skipped.
                            sStatusEffect = m_firstStatusEffect.name;
                            if (m_character.GetSEMan().HaveStatusEffect(sStatusEffect))
                            {
                                m_removeStatusEffectHash = m_firstStatusEffect.NameHash();
                                m_character.GetSEMan().RemoveStatusEffect(m_removeStatusEffectHash);
                            }
                            m_statusEffectHash = m_secondStatusEffect.NameHash();
                            m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true);
                            // A new force roll, independent of stage one's.
                            iForcePowerSecondEffect = Random.Range(m_secondBossEffectForcePowerMin, m_secondBossEffectForcePowerMax + 1);

                            // monsters
                            if (m_enableSecondWave)
                            {
                                // Each monster is placed around the boss's position at the moment
                                // of this check, not where earlier waves appeared.
                                int iAmountToSpawn = Random.Range(m_secondWaveMinToSpawn, m_secondWaveMaxToSpawn + 1);
                                for (int i = 0; i < iAmountToSpawn; i++)
                                {
                                    Vector3 circle = m_character.transform.position;
                                    Vector2 insideUnitCircle = Random.insideUnitCircle * m_secondWaveSpawnRadius;
                                    vSpawnPoint = circle + new Vector3(insideUnitCircle.x, 0f, insideUnitCircle.y);
                                    if (m_secondWaveSnapToTerrain)
                                    {
                                        ZoneSystem.instance.GetSolidHeight(vSpawnPoint, out float height, m_getSolidHeightMargin);
                                        vSpawnPoint.y = height;
                                    }
                                    vSpawnPoint.y += m_secondWaveSpawnGroundOffset;
                                    GameObject _monster = Object.Instantiate(m_secondWaveMonster, vSpawnPoint, Quaternion.identity);
                                    _monster.AddComponent(typeof(BossStage_Object_KM));
                                    _monster.GetComponent<BossStage_Object_KM>().m_spawnedUniqueID = m_uniqueID;
                                    Projectile _Projectile = _monster.GetComponent<Projectile>();
                                    if (_Projectile)
                                    {
                                        _Projectile.Setup(m_character, Vector3.zero, -1f, null, null, null);
                                    }
                                    BaseAI _BaseAi = _monster.GetComponent<BaseAI>();
                                    if (_BaseAi)
                                    {
                                        if (m_alertSpawnedCreatures)
                                        {
                                            _BaseAi.Alert();
                                        }
                                    }
                                    m_spawnEffect.Create(_monster.transform.position, _monster.transform.rotation);
                                }
                            }

                            // boss effect
                            if (m_enableSecondBossEffect)
                            {
                                // Same placement, rotation, tagging and push rules as the
                                // stage-one boss effects.
                                int iAmountToSpawn = Random.Range(m_secondBossEffectMinAmount, m_secondBossEffectMaxAmount + 1);
                                for (int i = 0; i < iAmountToSpawn; i++)
                                {

                                    Vector3 circle = m_character.transform.position;
                                    Vector2 insideUnitCircle = Random.insideUnitCircle * m_secondBossEffectRadius;
                                    vSpawnPoint = circle + new Vector3(insideUnitCircle.x, 0f, insideUnitCircle.y);
                                    if (!m_secondBossEffectRandomStartMovement)
                                    {
                                        quaternion = Quaternion.identity;
                                    }
                                    else
                                    {
                                        int iRandom = Random.Range(-359, 359);
                                        quaternion = Quaternion.Euler(0, iRandom, 0);
                                    }
                                    GameObject _effect = Object.Instantiate(m_secondBossEffect, vSpawnPoint, quaternion);
                                    _effect.AddComponent(typeof(BossStage_Object_KM));
                                    _effect.GetComponent<BossStage_Object_KM>().m_spawnedUniqueID = m_uniqueID;
                                    if (m_secondBossEffectHealsBoss)
                                    {
                                        _effect.GetComponent<BossStage_Object_KM>().m_healsBoss = true;
                                        if (m_destroySecondBossEffectAfterHealingBoss)
                                        {
                                            _effect.GetComponent<BossStage_Object_KM>().m_killSelf = true;
                                        }
                                    }
                                    Rigidbody _rigidbody = _effect.GetComponent<Rigidbody>();
                                    if (_rigidbody)
                                    {
                                        // Same priority order as stage one: manual vector, then
                                        // toward the boss, then along forward.
                                        if (m_manuallySetSecondBossEffectVector3)
                                        {
                                            _rigidbody.AddForce(m_secondBossEffectAddForceVector3 * iForcePowerSecondEffect * Time.fixedDeltaTime, ForceMode.Force);
                                        }
                                        else if (m_secondBossEffectMoveTowardBoss)
                                        {
                                            Vector3 velocity = (m_character.transform.position - _effect.transform.position).normalized;
                                            _rigidbody.AddForce(velocity * iForcePowerSecondEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                        else if (m_secondBossEffectRandomStartMovement)
                                        {
                                            _rigidbody.AddForce(_effect.transform.forward * iForcePowerSecondEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                    }
                                }
                            }

                            // Moves the fight to case 2.
                            iStageCount += 1;
                        }
                        break;
                    // Case 2 fires stage three and swaps out stage two's status effect.
                    case 2:
                        if (m_HealthPercent <= m_thirdHealthPercent)
                        {
                            if (m_stageThreeStartMessage != "")
                            {
                                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, m_stageThreeStartMessage);
                            }
                            // Stage two's effect is removed here only if the boss still has it.
                            sStatusEffect = m_secondStatusEffect.name;
                            if (m_character.GetSEMan().HaveStatusEffect(sStatusEffect))
                            {
                                m_removeStatusEffectHash = m_secondStatusEffect.NameHash();
                                m_character.GetSEMan().RemoveStatusEffect(m_removeStatusEffectHash);
                            }
                            m_statusEffectHash = m_thirdStatusEffect.NameHash();
                            m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true);
                            // A fresh force roll for stage three's effects.
                            iForcePowerThirdEffect = Random.Range(m_thirdBossEffectForcePowerMin, m_thirdBossEffectForcePowerMax + 1);

                            // monsters
                            if (m_enableThirdWave)
                            {
                                // Stage three wave count, inclusive of its max.
                                int iAmountToSpawn = Random.Range(m_thirdWaveMinToSpawn, m_thirdWaveMaxToSpawn + 1);
                                for (int i = 0; i < iAmountToSpawn; i++)
                                {
                                    Vector3 circle = m_character.transform.position;
                                    Vector2 insideUnitCircle = Random.insideUnitCircle * m_thirdWaveSpawnRadius;
                                    vSpawnPoint = circle + new Vector3(insideUnitCircle.x, 0f, insideUnitCircle.y);
                                    if (m_thirdWaveSnapToTerrain)
                                    {
                                        ZoneSystem.instance.GetSolidHeight(vSpawnPoint, out float height, m_getSolidHeightMargin);
                                        vSpawnPoint.y = height;
                                    }
                                    vSpawnPoint.y += m_thirdWaveSpawnGroundOffset;
                                    GameObject _monster = Object.Instantiate(m_thirdWaveMonster, vSpawnPoint, Quaternion.identity);
                                    _monster.AddComponent(typeof(BossStage_Object_KM));
                                    _monster.GetComponent<BossStage_Object_KM>().m_spawnedUniqueID = m_uniqueID;
                                    Projectile _Projectile = _monster.GetComponent<Projectile>();
                                    if (_Projectile)
                                    {
                                        _Projectile.Setup(m_character, Vector3.zero, -1f, null, null, null);
                                    }
                                    BaseAI _BaseAi = _monster.GetComponent<BaseAI>();
                                    if (_BaseAi)
                                    {
                                        if (m_alertSpawnedCreatures)
                                        {
                                            _BaseAi.Alert();
                                        }
                                    }
                                    m_spawnEffect.Create(_monster.transform.position, _monster.transform.rotation);
                                }
                            }

                            // boss effect
                            if (m_enableThirdBossEffect)
                            {
                                // Stage three boss effect count, inclusive of its max.
                                int iAmountToSpawn = Random.Range(m_thirdBossEffectMinAmount, m_thirdBossEffectMaxAmount + 1);
                                for (int i = 0; i < iAmountToSpawn; i++)
                                {

                                    Vector3 circle = m_character.transform.position;
                                    Vector2 insideUnitCircle = Random.insideUnitCircle * m_thirdBossEffectRadius;
                                    vSpawnPoint = circle + new Vector3(insideUnitCircle.x, 0f, insideUnitCircle.y);
                                    if (!m_thirdBossEffectRandomStartMovement)
                                    {
                                        quaternion = Quaternion.identity;
                                    }
                                    else
                                    {
                                        int iRandom = Random.Range(-359, 359);
                                        quaternion = Quaternion.Euler(0, iRandom, 0);
                                    }
                                    GameObject _effect = Object.Instantiate(m_thirdBossEffect, vSpawnPoint, quaternion);
                                    _effect.AddComponent(typeof(BossStage_Object_KM));
                                    _effect.GetComponent<BossStage_Object_KM>().m_spawnedUniqueID = m_uniqueID;
                                    if (m_thirdBossEffectHealsBoss)
                                    {
                                        _effect.GetComponent<BossStage_Object_KM>().m_healsBoss = true;
                                        if (m_destroyThirdBossEffectAfterHealingBoss)
                                        {
                                            _effect.GetComponent<BossStage_Object_KM>().m_killSelf = true;
                                        }
                                    }
                                    Rigidbody _rigidbody = _effect.GetComponent<Rigidbody>();
                                    if (_rigidbody)
                                    {
                                        if (m_manuallySetThirdBossEffectVector3)
                                        {
                                            _rigidbody.AddForce(m_thirdBossEffectAddForceVector3 * iForcePowerThirdEffect * Time.fixedDeltaTime, ForceMode.Force);
                                        }
                                        else if (m_thirdBossEffectMoveTowardBoss)
                                        {
                                            Vector3 velocity = (m_character.transform.position - _effect.transform.position).normalized;
                                            _rigidbody.AddForce(velocity * iForcePowerThirdEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                        else if (m_thirdBossEffectRandomStartMovement)
                                        {
                                            _rigidbody.AddForce(_effect.transform.forward * iForcePowerThirdEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                    }
                                }
                            }

                            // Moves the fight to case 3.
                            iStageCount += 1;
                        }
                        break;
                    // Case 3 fires the last stage and swaps out stage three's status effect.
                    case 3:
                        if (m_HealthPercent <= m_fourthHealthPercent)
                        {
                            if (m_stageFourStartMessage != "")
                            {
                                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, m_stageFourStartMessage);
                            }
                            // Stage three's effect is removed here if still present; stage four's
                            // effect is added next and stays on the boss.
                            sStatusEffect = m_thirdStatusEffect.name;
                            if (m_character.GetSEMan().HaveStatusEffect(sStatusEffect))
                            {
                                m_removeStatusEffectHash = m_thirdStatusEffect.NameHash();
                                m_character.GetSEMan().RemoveStatusEffect(m_removeStatusEffectHash);
                            }
                            m_statusEffectHash = m_fourthStatusEffect.NameHash();
                            m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true);
                            iForcePowerFourthEffect = Random.Range(m_fourthBossEffectForcePowerMin, m_fourthBossEffectForcePowerMax + 1);

                            // monsters
                            if (m_enableFourthWave)
                            {
                                // Stage four wave count, inclusive of its max.
                                int iAmountToSpawn = Random.Range(m_fourthWaveMinToSpawn, m_fourthWaveMaxToSpawn + 1);
                                for (int i = 0; i < iAmountToSpawn; i++)
                                {
                                    Vector3 circle = m_character.transform.position;
                                    Vector2 insideUnitCircle = Random.insideUnitCircle * m_fourthWaveSpawnRadius;
                                    vSpawnPoint = circle + new Vector3(insideUnitCircle.x, 0f, insideUnitCircle.y);
                                    if (m_fourthWaveSnapToTerrain)
                                    {
                                        ZoneSystem.instance.GetSolidHeight(vSpawnPoint, out float height, m_getSolidHeightMargin);
                                        vSpawnPoint.y = height;
                                    }
                                    vSpawnPoint.y += m_fourthWaveSpawnGroundOffset;
                                    GameObject _monster = Object.Instantiate(m_fourthWaveMonster, vSpawnPoint, Quaternion.identity);
                                    _monster.AddComponent(typeof(BossStage_Object_KM));
                                    _monster.GetComponent<BossStage_Object_KM>().m_spawnedUniqueID = m_uniqueID;
                                    Projectile _Projectile = _monster.GetComponent<Projectile>();
                                    if (_Projectile)
                                    {
                                        _Projectile.Setup(m_character, Vector3.zero, -1f, null, null, null);
                                    }
                                    BaseAI _BaseAi = _monster.GetComponent<BaseAI>();
                                    if (_BaseAi)
                                    {
                                        if (m_alertSpawnedCreatures)
                                        {
                                            _BaseAi.Alert();
                                        }
                                    }
                                    m_spawnEffect.Create(_monster.transform.position, _monster.transform.rotation);
                                }
                            }

                            // boss effect
                            if (m_enableFourthBossEffect)
                            {
                                // Stage four boss effect count, inclusive of its max.
                                int iAmountToSpawn = Random.Range(m_fourthBossEffectMinAmount, m_fourthBossEffectMaxAmount + 1);
                                for (int i = 0; i < iAmountToSpawn; i++)
                                {

                                    Vector3 circle = m_character.transform.position;
                                    Vector2 insideUnitCircle = Random.insideUnitCircle * m_fourthBossEffectRadius;
                                    vSpawnPoint = circle + new Vector3(insideUnitCircle.x, 0f, insideUnitCircle.y);
                                    if (!m_fourthBossEffectRandomStartMovement)
                                    {
                                        quaternion = Quaternion.identity;
                                    }
                                    else
                                    {
                                        int iRandom = Random.Range(-359, 359);
                                        quaternion = Quaternion.Euler(0, iRandom, 0);
                                    }
                                    GameObject _effect = Object.Instantiate(m_fourthBossEffect, vSpawnPoint, quaternion);
                                    _effect.AddComponent(typeof(BossStage_Object_KM));
                                    _effect.GetComponent<BossStage_Object_KM>().m_spawnedUniqueID = m_uniqueID;
                                    if (m_fourthBossEffectHealsBoss)
                                    {
                                        _effect.GetComponent<BossStage_Object_KM>().m_healsBoss = true;
                                        if (m_destroyFourthBossEffectAfterHealingBoss)
                                        {
                                            _effect.GetComponent<BossStage_Object_KM>().m_killSelf = true;
                                        }
                                    }
                                    Rigidbody _rigidbody = _effect.GetComponent<Rigidbody>();
                                    if (_rigidbody)
                                    {
                                        if (m_manuallySetFourthBossEffectVector3)
                                        {
                                            _rigidbody.AddForce(m_fourthBossEffectAddForceVector3 * iForcePowerFourthEffect * Time.fixedDeltaTime, ForceMode.Force);
                                        }
                                        else if (m_fourthBossEffectMoveTowardBoss)
                                        {
                                            Vector3 velocity = (m_character.transform.position - _effect.transform.position).normalized;
                                            _rigidbody.AddForce(velocity * iForcePowerFourthEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                        else if (m_fourthBossEffectRandomStartMovement)
                                        {
                                            _rigidbody.AddForce(_effect.transform.forward * iForcePowerFourthEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                    }
                                }
                            }

                            // After this, iStageCount is 4 and only the end step runs on later
                            // checks.
                            iStageCount += 1;
                        }
                        break;
                    // Nothing in this case changes iStageCount. Every later check that falls
                    // inside the window repeats the destroy scheduling and the message.
                    case 4:
                        // Remaining lifetime, m_ttl minus m_time, compared with 60 seconds. For
                        // example, a ttl of 900 and an elapsed time of 845 leave 55, which opens
                        // the window. A ttl of 0 gives a negative value, so the window opens on
                        // the first check after stage four.
                        if ((m_ttl - m_time) <= fEndCounter)
                        {
                            if (m_killBossAtEndOfTimer)
                            {
                                // The cast yields null for a non-Player character, so only
                                // non-Player characters are destroyed and given the lost message.
                                Player player = m_character as Player;
                                if (!player)
                                {
                                    // Destruction is delayed by fEndCounter, so the boss
                                    // disappears 60 seconds after this check.
                                    Object.Destroy(m_character.gameObject, fEndCounter);
                                    if (m_youLostMessage != "")
                                    {
                                        MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, m_youLostMessage);
                                    }
                                }
                            }
                            if (m_removeAddsAtEndOfTimer)
                            {
                                // Scans every loaded active BossStage_Object_KM, then keeps only
                                // those carrying this fight's ID.
                                Object[] objArray = Object.FindObjectsOfType(typeof(BossStage_Object_KM));
                                foreach (BossStage_Object_KM o in objArray)
                                {
                                    if (o.m_spawnedUniqueID == m_uniqueID)
                                    {
                                        // Destruction is scheduled only while ZNetScene.instance
                                        // exists.
                                        if (ZNetScene.instance)
                                        {
                                            // Each matching spawn's whole GameObject is destroyed
                                            // after the same 60-second delay as the boss.
                                            Object.Destroy(o.gameObject, fEndCounter);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }     
    }
}
