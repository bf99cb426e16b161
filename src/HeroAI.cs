/*
 * Runs one battle unit: it loads stats from a unit model, plays attacks, applies incoming hits and
 * sequences turns with BattleController. InitUnit copies the model's stats into the first Hit, the
 * two SkillData blocks and HeroDef. Attack records CurrentTarget and rolls a double hit. DoDamage
 * then picks a hit by index and sends it down a single, random or team-wide path, each of which
 * calls the target's ProcessHit. EnteringIdle decides whether to hand the turn on, repeat the
 * attack or finish. LateUpdate slides the unit along its attack, follows it while idle and detects
 * death, sharing inAction, InitPos and Distance with the movement methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroAI : MonoBehaviour
{
	/// <summary>
	/// Strong and ultimate attack settings, filled from the unit's skill in InitUnit.
	/// </summary>
	public class SkillData
	{
		public float Damage;

		public int Targets;

		public int HitsToActivate;
	}

	/// <summary>
	/// One attack stage, found by its index in HeroHits. Chance fields are percentages compared
	/// with integer rolls from 0 to 99; CritDamage and LifeSteal are fractions.
	/// </summary>
	[Serializable]
	public class Hit
	{
		[Serializable]
		public class OnHitEffect
		{
			/// <summary>
			/// Bone moves the existing Effect object onto the target; Instance clones Effect under
			/// HeroesRoot.
			/// </summary>
			public enum OnHitEffectType
			{
				Bone,
				Instance
			}

			public OnHitEffectType Type;

			public GameObject Effect;

			public MeshRenderer Mesh;

			/// <summary>
			/// Added to the target's sortingOrder; 0 selects the default offset of 5.
			/// </summary>
			public int SoritngOffset;
		}

		/// <summary>
		/// DoDamage has no branch for Wave, so a Wave hit deals nothing there.
		/// </summary>
		public enum HitTarget
		{
			Single,
			Areal,
			RandomSingle,
			Wave
		}

		public int ID;

		/// <summary>
		/// Seconds waited between the on-hit effect and the damage on the single-target path.
		/// </summary>
		public float Delay;

		/// <summary>
		/// Name of a method on this component, run through Invoke when the hit lands.
		/// </summary>
		public string CustomEvent;

		[Header("Hit Target")]
		public HitTarget hitTarget;

		[Header("Stats")]
		public float Damage;

		/// <summary>
		/// Fraction of RefHealth, or a flat amount when isDamageBaseHeal is set. A Heal of exactly
		/// 0 makes DoArealDamage pass true as GetTeam's second argument.
		/// </summary>
		public float Heal;

		public bool isDamageBaseHeal;

		public float StunChance;

		public float SilenceChance;

		public float CritChance;

		public float CritDamage;

		public float LifeSteal;

		public float DoubleHitChance;

		public float CounterHitChance;

		public bool IgnoreDef;

		[HideInInspector]
		public bool Crit;

		[HideInInspector]
		public bool Stun;

		[HideInInspector]
		public bool Silence;

		[Header("Visuals")]
		public OnHitEffect onHitEffect;

		public GameObject Projectile;

		/// <summary>
		/// When not null, ProcessHit adds it to the receiver's buffs.
		/// </summary>
		public Buff SkillBuff { get; set; }

		/// <summary>
		/// MemberwiseClone is shallow, so the copy shares onHitEffect, Projectile and SkillBuff
		/// with the original.
		/// </summary>
		public Hit Copy()
		{
			return (Hit)MemberwiseClone();
		}
	}

	/// <summary>
	/// A separately rendered piece of the body. Parts take precedence over thisMesh for materials
	/// and glow.
	/// </summary>
	[Serializable]
	public class SkeletonObjectPart
	{
		public string Name;

		public MeshRenderer mesh;

		public int Offset;

		public string sortingLayerName
		{
			get
			{
				return mesh.sortingLayerName;
			}
			set
			{
				mesh.sortingLayerName = value;
			}
		}

		/// <summary>
		/// The setter adds Offset but the getter returns the mesh value: setting 10 with Offset 2
		/// reads back 12.
		/// </summary>
		public int sortingOrder
		{
			get
			{
				return mesh.sortingOrder;
			}
			set
			{
				mesh.sortingOrder = value + Offset;
			}
		}
	}

	/// <summary>
	/// Numbering starts at 1, so Magical is 2 and a default of 0 matches neither member.
	/// </summary>
	public enum HeroDamageType
	{
		Physical = 1,
		Magical
	}

	[Header("HeroAI")]
	public AudioSource audioSource;

	public AudioClip[] onDamageSound;

	public AudioClip onAttackSound;

	public AudioClip onStrongAttack;

	public AudioClip onUltimateAttack;

	public AudioClip onTakeDamageSound;

	public AudioClip[] additionalSounds;

	[Space(10f)]
	public HeroDamageType DamageType;

	[SerializeField]
	private float attackAnimationSpeed;

	public Unit unitData;

	public int ID;

	public int DynamicID;

	public int HeroID;

	public Animator animator;

	/// <summary>
	/// Y position that ReturnToPos moves back to; refreshed by LateUpdate while idle.
	/// </summary>
	public float InitY;

	public int TurnValue;

	/// <summary>
	/// Attack length in world units, set by SetLength. LateUpdate divides the Length transform's x
	/// by it to get progress.
	/// </summary>
	public float WorldLenght;

	/// <summary>
	/// Full slide distance at progress 1; Attack sets it to the gap to the target minus
	/// DistanceOffset.
	/// </summary>
	public float Distance;

	public HeroAI CurrentTarget;

	public HeroAI ForcedTarget;

	public float DistanceOffset;

	public bool isReady = true;

	/// <summary>
	/// While true, LateUpdate drives the position from Length; while false, it records the current
	/// position as InitPos.
	/// </summary>
	public bool inAction;

	public bool KeepPosition = true;

	public MeshRenderer thisMesh;

	/// <summary>
	/// Resting sort order that ResetSorting restores after SetSorting, SetMidSorting or
	/// SetTopSorting change it.
	/// </summary>
	public int sortingOrder;

	public int TeamID;

	public int Focus;

	/// <summary>
	/// CanCastSpecial requires CurrentAnger to reach TargetAnger; StrongAttack resets CurrentAnger
	/// to 0.
	/// </summary>
	public int CurrentAnger;

	public int TargetAnger;

	public float Health;

	/// <summary>
	/// Maximum health, used as the cap for heals and lifesteal.
	/// </summary>
	public float RefHealth;

	public bool AttackHighlight;

	public SkillData StrongAttackData = new SkillData();

	public SkillData UltimateAttackData = new SkillData();

	public bool Freezed;

	public bool isDead;

	public bool isStunned;

	public bool isSilenced;

	public bool isClone;

	public List<Hit> HeroHits;

	public Deff HeroDef;

	/// <summary>
	/// The model's damage is split across this many base attacks: 300 damage and 3 attacks give 100
	/// for hit 0.
	/// </summary>
	[SerializeField]
	protected int baseAttacksCount = 1;

	/// <summary>
	/// The attacker's current buff supplies the plusDamage multiplier; the receiver's current buff
	/// is passed to ApplyArmor.
	/// </summary>
	private BuffArray unitBuffs = new BuffArray();

	private Hit CurrentHit;

	public int LineIndex;

	public int LineID;

	public int GridIndex;

	public int WidthX;

	public int WidthY;

	public Vector3 InitPos = default(Vector3);

	/// <summary>
	/// Subscribed to ToIdle in Awake and called with null when MoveRoute finishes.
	/// </summary>
	private Action<AbstractGoTween> OnMoveEnd;

	[Header("Attachments")]
	public Transform Length;

	public Transform Pivot;

	public Transform Weapon;

	public Transform LifestealPivot;

	public List<SkeletonObjectPart> splitParts;

	public int Sign;

	public int invSign;

	[HideInInspector]
	public bool isInvisible;

	/// <summary>
	/// When set, the current attack is repeated once; the repeated Attack call clears it again.
	/// </summary>
	private bool isDoubleHit;

	/// <summary>
	/// True when silenced or stunned.
	/// </summary>
	public bool IsDisabled
	{
		get
		{
			if (!isSilenced)
			{
				return isStunned;
			}
			return true;
		}
	}

	public bool CanCastSpecial
	{
		get
		{
			if (Health > 0f && CurrentAnger >= TargetAnger)
			{
				return !IsDisabled;
			}
			return false;
		}
	}

	/// <summary>
	/// ToIdle must be subscribed before MoveToPoint runs, because MoveRoute calls the callback
	/// without a null check.
	/// </summary>
	public void Awake()
	{
		OnMoveEnd += ToIdle;
		audioSource.volume = PlayerPrefsController.SoundVol;
		KeepPosition = true;
	}

	/// <summary>
	/// The float index is truncated, so 1.7 plays entry 1. The bounds check covers only the upper
	/// end.
	/// </summary>
	public void PlayAdditionalSound(float id)
	{
		int index = (int)id;
		if (additionalSounds != null && index < additionalSounds.Length)
		{
			audioSource.PlayOneShot(additionalSounds[index], audioSource.volume);
		}
	}

	/// <summary>
	/// Requires a non-empty HeroHits and a HeroDef. Stat chances are multiplied by 100 so they can
	/// be compared with 0 to 99 rolls; a crit chance of 0.25 becomes 25. TargetFocus is shared on
	/// BattleController, so the last unit initialized sets it.
	/// </summary>
	public virtual void InitUnit(Unit unitModel)
	{
		unitData = unitModel;
		HeroHits[0].Damage = unitModel.Damage / baseAttacksCount;
		HeroHits[0].CritChance = unitModel.GetStat(UnitStatIDs.CRIT_CHANSE) * 100f;
		HeroHits[0].CritDamage = unitModel.GetStat(UnitStatIDs.CRIT_DMG_AMOUT_PERCENT);
		HeroHits[0].SilenceChance = unitModel.GetStat(UnitStatIDs.SILENCE_CHANCE) * 100f;
		HeroHits[0].StunChance = unitModel.GetStat(UnitStatIDs.BASH_CHANCE) * 100f;
		HeroHits[0].DoubleHitChance = unitModel.GetStat(UnitStatIDs.DOUBLE_HIT_CHANCE) * 100f;
		HeroHits[0].LifeSteal = unitModel.GetStat(UnitStatIDs.VAMPIRIC);
		StrongAttackData.Damage = unitModel.UnitSkill.skill_damage_heal_dealed;
		StrongAttackData.HitsToActivate = unitModel.UnitSkill.skill_hits_for_activation;
		StrongAttackData.Targets = unitModel.UnitSkill.skill_number_of_targets;
		UltimateAttackData.Damage = unitModel.UnitSkill.superhit_damage_heal_dealed;
		UltimateAttackData.HitsToActivate = unitModel.UnitSkill.superhit_hits_for_activation;
		UltimateAttackData.Targets = unitModel.UnitSkill.superhit_number_of_targets;
		Health = unitModel.HP;
		RefHealth = unitModel.HP;
		StaticData staticData = StaticData.Instance.Get;
		HeroDef.Armor = staticData.GetArmorPercent(unitModel.GetArmorValue(true));
		HeroDef.MagicArmor = staticData.GetArmorPercent(unitModel.GetArmorValue(false));
		HeroDef.CounterAttackChance = unitModel.GetStat(UnitStatIDs.COUNTER_ATTACK_CHANCE) * 100f;
		HeroDef.DodgeChance = unitModel.GetStat(UnitStatIDs.EVADE_CHANCE) * 100f;
		HeroDef.DamageBlock = unitModel.GetStat(UnitStatIDs.DMG_BLOCK_FIXED);
		HeroDef.DamageBlockPrecent = unitModel.GetStat(UnitStatIDs.DMG_BLOCK_PERCENTS);
		TargetAnger = unitModel.UnitSkill.skill_hits_for_activation;
		BattleController.Instance.TargetFocus = unitModel.UnitSkill.superhit_hits_for_activation;
	}

	/// <summary>
	/// Marks the unit ready again and blends to Idle over 0.3 seconds.
	/// </summary>
	public void ToIdle(AbstractGoTween tween)
	{
		isReady = true;
		animator.CrossFade("Idle", 0.3f);
		LogController.Log("Attack end", LogController.LogType.Info);
	}

	/// <summary>
	/// When the unit is not stunned, nothing happens and onEffectEnd is not called here.
	/// </summary>
	public void ClearStun(Action onEffectEnd)
	{
		if (isStunned)
		{
			isStunned = false;
			StatInfoPanel.Instance.CreateStat(StatType.Stun, 0, base.transform.localPosition + new Vector3(0f, 4f, 0f), onEffectEnd);
		}
	}

	public bool IsAddBuffChance(float chance)
	{
		// chance is a percentage: 15 passes for a roll up to 0.15. The roll counts at least 0.01,
		// so 0 never passes.
		return Mathf.Clamp(UnityEngine.Random.value, 0.01f, 1f) * 100f <= chance;
	}

	/// <summary>
	/// Stopping the animator pauses the animation. MoveRoute timers stop while Freezed is set, and
	/// LateUpdate hides a frozen unit at once when it dies.
	/// </summary>
	public void FreezeState(bool isFreazed)
	{
		animator.enabled = !isFreazed;
		Freezed = isFreazed;
	}

	/// <summary>
	/// Material instancing runs one second later through a string Invoke.
	/// </summary>
	private void Start()
	{
		InitY = base.transform.localPosition.y;
		InitPos = base.transform.localPosition;
		Invoke("CreateMaterialInstances", 1f);
	}

	/// <summary>
	/// Reads the materials array, replaces each entry with an instance from BattleRendering and
	/// assigns the array back, since the array is not applied until that assignment.
	/// </summary>
	private void CreateMaterialInstances()
	{
		if (splitParts.Count > 0)
		{
			for (int i = 0; i < splitParts.Count; i++)
			{
				Material[] materials = splitParts[i].mesh.materials;
				for (int j = 0; j < materials.Length; j++)
				{
					materials[j] = BattleRendering.CreateMaterialInstance(materials[j]);
				}
				splitParts[i].mesh.materials = materials;
			}
			return;
		}
		Material[] materials2 = thisMesh.materials;
		for (int k = 0; k < materials2.Length; k++)
		{
			materials2[k] = BattleRendering.CreateMaterialInstance(materials2[k]);
		}
		thisMesh.materials = materials2;
	}

	/// <summary>
	/// Example: with WorldLenght 2, Length.x 1 and Distance 4, progress is 0.5 and the offset is 2,
	/// which becomes -2 when the unit faces y 180. A WorldLenght of 0 with Length.x 0 gives 0/0, a
	/// NaN that Clamp passes through, so the guard resets it to 0.
	/// </summary>
	private void LateUpdate()
	{
		if (KeepPosition)
		{
			if (inAction)
			{
				if (Length != null)
				{
					float progress = Length.transform.localPosition.x / WorldLenght;
					progress = Mathf.Clamp(progress, 0f, 1f);
					float offset = Mathf.Lerp(0f, Distance, progress);
					if (float.IsNaN(offset))
					{
						offset = 0f;
					}
					// An exact comparison: only a rotation of exactly 180 flips the slide.
					if (base.transform.localRotation.eulerAngles.y == 180f)
					{
						offset *= -1f;
					}
					Vector3 initPos = InitPos;
					initPos.x += offset;
					initPos.y = base.transform.localPosition.y;
					base.transform.localPosition = initPos;
				}
			}
			else
			{
				// Tracking the idle position makes the next slide start from where the unit now
				// stands.
				InitPos = base.transform.localPosition;
				InitY = base.transform.localPosition.y;
			}
		}
		// isDead makes this run only once per death. DeleteSelf also sets it and schedules
		// deactivation.
		if (Health <= 0f && !isDead)
		{
			animator.SetBool("isDead", true);
			DeleteSelf();
			isDead = true;
			if (Freezed)
			{
				base.gameObject.SetActive(false);
			}
		}
		RendererUpdates();
	}

	/// <summary>
	/// Per-frame rendering hook called at the end of LateUpdate; empty in this class.
	/// </summary>
	public virtual void RendererUpdates()
	{
	}

	/// <summary>
	/// Example: target at x 6, this unit at -4 and DistanceOffset 2 give Distance 8.
	/// DoubleHitChance 30 passes for rolls 0 to 29 of 0 to 99, so 30%. The roll happens only on a
	/// fresh attack; the repeat clears the flag.
	/// </summary>
	public virtual void Attack(HeroAI target)
	{
		animator.Play("Attack_1");
		if (onAttackSound != null)
		{
			audioSource.PlayOneShot(onAttackSound, audioSource.volume);
		}
		inAction = true;
		CurrentTarget = target;
		CurrentHit = HeroHits[0];
		Distance = Mathf.Abs(target.transform.localPosition.x - base.transform.localPosition.x) - DistanceOffset;
		if (!isDoubleHit)
		{
			if (CurrentHit.DoubleHitChance > UnityEngine.Random.Range(0, 100))
			{
				isDoubleHit = true;
			}
		}
		else
		{
			isDoubleHit = false;
		}
	}

	/// <summary>
	/// When the target is already dead, this gives back a turn step, resets to Idle and advances
	/// the battle.
	/// </summary>
	private void CheckFallsAttack()
	{
		if (CurrentTarget != null && CurrentTarget.Health <= 0f)
		{
			TurnValue--;
			animator.Play("Idle", 0, 0f);
			LogController.Log("Attack end next", LogController.LogType.Info);
			BattleController.Instance.NextTurn();
		}
	}

	/// <summary>
	/// Draws this unit 10 above its target; run by MoveTowardsEnemy 0.3 seconds after the move
	/// starts.
	/// </summary>
	public void SetSorting()
	{
		Debug.Log("Setting sorting order to: " + (CurrentTarget.sortingOrder + 10));
		thisMesh.sortingOrder = CurrentTarget.sortingOrder + 10;
	}

	public void SetMidSorting()
	{
		Debug.Log("Setting sorting order to: " + 600);
		thisMesh.sortingOrder = 600;
	}

	public void SetTopSorting()
	{
		thisMesh.sortingOrder = 2000;
	}

	/// <summary>
	/// Also forces the Foreground layer, undoing any layer change.
	/// </summary>
	public void ResetSorting()
	{
		Debug.Log("Resetting sorting initial: " + sortingOrder);
		thisMesh.sortingOrder = sortingOrder;
		thisMesh.sortingLayerName = "Foreground";
	}

	/// <summary>
	/// The coroutine runs on BattleController, not on this component.
	/// </summary>
	public void OffsetTransition(float targetY, float Dur)
	{
		BattleController.Instance.StartCoroutine(BattleController.Instance.MoveTransformY(this, base.transform, targetY, Dur));
	}

	/// <summary>
	/// Converts the Spine length at 0.01 per unit, so 250 becomes 2.5.
	/// </summary>
	public void SetLength(float Length)
	{
		Debug.Log(string.Format("id:{0}, length:{1}", unitData.unitID, Length));
		WorldLenght = Length * 0.01f;
	}

	public float SpineToUnityLength(float Length)
	{
		return Length * 0.01f;
	}

	/// <summary>
	/// Clearing inAction stops the LateUpdate slide; ToIdle runs when the route ends.
	/// </summary>
	public void MoveToPoint(Vector3 point, float Duration, float Delay = 0f)
	{
		inAction = false;
		ResetSorting();
		animator.CrossFade("Run", 0.15f);
		StartCoroutine(MoveRoute(point, Duration, Delay, OnMoveEnd));
	}

	/// <summary>
	/// Delay and Duration share one Timer. With Delay 1 and Duration 3, the first moving frame is
	/// already a third of the way and motion takes the last 2 seconds; if Delay is at least
	/// Duration, the unit snaps to the target.
	/// </summary>
	public IEnumerator MoveRoute(Vector3 targetPoint, float Duration, float Delay, Action<AbstractGoTween> callback)
	{
		float Timer = 0f;
		Vector3 StartPoint = base.transform.localPosition;
		while (Timer < Delay)
		{
			if (!Freezed)
			{
				Timer += Time.deltaTime;
			}
			yield return new WaitForEndOfFrame();
		}
		while (Timer < Duration)
		{
			if (!Freezed)
			{
				float d = Timer / Duration;
				base.transform.localPosition = Vector3.Lerp(StartPoint, targetPoint, d);
				Timer += Time.deltaTime;
			}
			yield return new WaitForEndOfFrame();
		}
		// Snaps to the exact point, because the last lerp step stops short of 1.
		base.transform.localPosition = targetPoint;
		callback(null);
	}

	/// <summary>
	/// Needs CurrentTarget set; sorting changes 0.3 seconds after the move starts.
	/// </summary>
	public void MoveTowardsEnemy(float Duration)
	{
		Debug.Log("Moving towards enemy: " + Duration);
		OffsetTransition(CurrentTarget.transform.localPosition.y, Duration);
		Invoke("SetSorting", 0.3f);
	}

	public void MoveTowardsCenter(float Duration)
	{
		Debug.Log("Moving towards center: " + Duration);
		OffsetTransition(0f, Duration);
		Invoke("SetMidSorting", 0.3f);
	}

	public void EffectEnd()
	{
		BattleCamera.Instance.animator.CrossFade("Empty", 1.5f);
	}

	/// <summary>
	/// Restores global light when this unit raised an attack highlight, then sorting 0.3 seconds
	/// later.
	/// </summary>
	public void ReturnToPos(float Duration)
	{
		KeepPosition = true;
		if (AttackHighlight)
		{
			BattleRendering.Instance.StartCoroutine(BattleRendering.Instance.ChangeGlobalShaderValue("_GlobalLightIntensity", 1f, 2.5f, 1f));
		}
		Debug.Log("Returning to initial pos");
		OffsetTransition(InitY, Duration);
		Invoke("ResetSorting", 0.3f);
	}

	public void ResetPosition()
	{
		base.transform.localPosition = InitPos;
		ResetSorting();
	}

	/// <summary>
	/// With isAnimEnd true, this clears inAction. A highlighted attack clears both highlight flags
	/// and moves to the next turn; otherwise, a pending double hit re-attacks a living target, and
	/// that repeat clears the flag so the next call finishes the turn.
	/// </summary>
	public virtual void EnteringIdle(bool isAnimEnd = true)
	{
		if (inAction)
		{
			inAction = !isAnimEnd;
			ResetSorting();
			if (AttackHighlight)
			{
				BattleController.Instance.AttackHighlight = (AttackHighlight = !isAnimEnd);
				BattleController.Instance.NextTurn();
			}
			else if (!isDoubleHit)
			{
				FinishTurn();
			}
			else if (CurrentTarget != null && CurrentTarget.Health > 0f)
			{
				Attack(CurrentTarget);
			}
			else
			{
				FinishTurn();
			}
		}
	}

	/// <summary>
	/// Retries every 3 seconds while another highlight is active or this unit is disabled; a unit
	/// with no health stops retrying.
	/// </summary>
	public void TryCastStrongAttack()
	{
		if (BattleController.Instance.AttackHighlight)
		{
			Invoke("TryCastStrongAttack", 3f);
		}
		else if (Health > 0f)
		{
			if (!IsDisabled)
			{
				StrongAttack();
			}
			else
			{
				Invoke("TryCastStrongAttack", 3f);
			}
		}
	}

	/// <summary>
	/// The float hit index is truncated. Only hit 0 raises anger, and the damage sound is optional
	/// per index.
	/// </summary>
	public void DoDamage(float hitID)
	{
		int hitIndex = (int)hitID;
		if (onDamageSound != null && hitIndex < onDamageSound.Length && onDamageSound[hitIndex] != null)
		{
			audioSource.PlayOneShot(onDamageSound[hitIndex], audioSource.volume);
		}
		Hit hit = HeroHits[hitIndex];
		if (hitIndex == 0)
		{
			AddAnger();
		}
		if (!string.IsNullOrEmpty(hit.CustomEvent))
		{
			Invoke(hit.CustomEvent, 0f);
		}
		if (hit.hitTarget == Hit.HitTarget.Single)
		{
			StartCoroutine(DoSingleTargetDamageRoute(hit));
		}
		else if (hit.hitTarget == Hit.HitTarget.RandomSingle)
		{
			DoRandomTargetDamage(hit);
		}
		else if (hit.hitTarget == Hit.HitTarget.Areal)
		{
			DoArealDamage(hit);
		}
	}

	/// <summary>
	/// The short wait lets CurrentTarget change before the null check. The reported damage is
	/// truncated to an int.
	/// </summary>
	public IEnumerator DoSingleTargetDamageRoute(Hit hit)
	{
		yield return new WaitForSeconds(0.01f);
		if (CurrentTarget == null)
		{
			yield break;
		}
		SetOnHitEffect(hit.ID);
		yield return new WaitForSeconds(hit.Delay);
		float damageDealt = CurrentTarget.ProcessHit(this, hit, DamageType);
		Debug.Log("Damage dealt: " + damageDealt);
		if (damageDealt > 0f && hit.LifeSteal > 0f)
		{
			GetLifesteal(damageDealt, hit.LifeSteal);
		}
		LogController.Log(hit.DoubleHitChance, LogController.LogType.Info);
		unitBuffs.UpdateArray();
		UnitPanel.Instance.UpdateCardStat(this);
		BattleController.BattleDataInfo teamHitInfo = new BattleController.BattleDataInfo();
		teamHitInfo.DamageDone = (int)damageDealt;
		BattleController.Instance.UpdateData(TeamID, teamHitInfo);
	}

	/// <summary>
	/// Replaces CurrentTarget with a random enemy. Without a highlight, AddAnger(35) also adds 35
	/// focus, so the team gains 50 focus in total.
	/// </summary>
	private void DoRandomTargetDamage(Hit hit)
	{
		CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);
		if (CurrentTarget != null)
		{
			if (!AttackHighlight)
			{
				AddAnger(35);
			}
			BattleController.Instance.AddFocus(TeamID, 15);
			float damageDealt = CurrentTarget.ProcessHit(this, hit, DamageType);
			Debug.Log("Damage dealt: " + damageDealt);
			if (hit.LifeSteal > 0f && damageDealt > 0f)
			{
				GetLifesteal(damageDealt, hit.LifeSteal);
			}
			UnitPanel.Instance.UpdateCardStat(this);
		}
	}

	/// <summary>
	/// Focus and anger rise by the same amount.
	/// </summary>
	public void AddAnger(int Amount = 1)
	{
		BattleController.Instance.AddFocus(TeamID, Amount);
		CurrentAnger += Amount;
		if (TeamID == 2 && CurrentAnger >= 100)
		{
		}
	}

	/// <summary>
	/// The heal is truncated: 57 damage at 0.1 heals 5. The popup shows this amount even when the
	/// RefHealth cap reduces it.
	/// </summary>
	public void GetLifesteal(float DamageDealt, float LifestealPrecent)
	{
		float healed = (int)(DamageDealt * LifestealPrecent);
		Health += healed;
		if (Health > RefHealth)
		{
			Health = RefHealth;
		}
		StatInfoPanel.Instance.CreateStat(StatType.Lifesteal, (int)healed, LevelInfo.Instance.Root.InverseTransformPoint(LifestealPivot.position), null);
	}

	/// <summary>
	/// Hits every living team member, with no lifesteal or anger for the attacker.
	/// </summary>
	public void DoArealDamage(Hit hit)
	{
		List<HeroAI> teamHeroes = BattleController.Instance.GetTeam(TeamID, hit.Heal == 0f).teamHeroes;
		foreach (HeroAI item in teamHeroes)
		{
			if (item != null)
			{
				item.ProcessHit(this, hit, DamageType, InstantDeath: false);
			}
		}
	}

	/// <summary>
	/// Steps in order: dead check, dodge (hit 0 only), damage with crit, block, armor and noise,
	/// heal, buff, status rolls, counterattack and reports. The return value is the damage after
	/// clamping at 0, without a cap at remaining health.
	/// </summary>
	public float ProcessHit(HeroAI source, Hit hit, HeroDamageType damageType, bool InstantDeath = true)
	{
		StatInfoPanel.HitStat hitStat = new StatInfoPanel.HitStat();
		float damage = 0f;
		float heal = 0f;
		float health = Health;
		HitBuff curUnitBuff = unitBuffs.GetCurUnitBuff();
		if (Health <= 0f)
		{
			BattleController.Instance.CheckBattleEnd();
			return 0f;
		}
		if (hit.ID == 0)
		{
			float dodgeRoll = UnityEngine.Random.Range(0, 100);
			if (dodgeRoll < HeroDef.DodgeChance)
			{
				StatInfoPanel.Instance.CreateStat(StatType.Dodge, 0, base.transform.localPosition + new Vector3(0f, 4f, 0f), null);
				return 0f;
			}
		}
		if (hit.Damage > 0f)
		{
			// A plusDamage of 0 yields 0, which falls back to base damage; 100 with 1.2 gives 120.
			float buffedDamage = hit.Damage * source.unitBuffs.GetCurUnitBuff().plusDamage;
			damage = ((buffedDamage == 0f) ? hit.Damage : buffedDamage);
			// The check uses >=, so 25 passes for rolls 0 to 25. With CritDamage 0.5, 120 becomes
			// 180.
			if (hit.CritChance > 0f && hit.CritChance >= UnityEngine.Random.Range(0, 100))
			{
				damage += damage * hit.CritDamage;
				hitStat.isCrit = true;
			}
			// Both blocks use base damage. Damage 100, a fixed block of 10 and a percent of 0.2
			// block 30; the fixed part never exceeds the hit.
			float blocked = 0f;
			if (HeroDef.DamageBlock > 0f)
			{
				if (hit.Damage >= HeroDef.DamageBlock)
				{
					blocked += HeroDef.DamageBlock;
				}
				else
				{
					blocked = hit.Damage;
				}
			}
			if (HeroDef.DamageBlockPrecent > 0f)
			{
				blocked += hit.Damage * HeroDef.DamageBlockPrecent;
			}
			damage -= blocked;
			damage = HeroDef.ApplyArmor(damageType, damage, curUnitBuff);
			// Noise is plus or minus 1% of base damage, applied after armor.
			float damageNoise = hit.Damage * 0.01f;
			damage += UnityEngine.Random.Range(-damageNoise, damageNoise);
			if (damage < 0f)
			{
				damage = 0f;
			}
			hitStat.damage = damage;
			Health -= damage;
		}
		if (hit.Heal > 0f)
		{
			float baseHeal = (!hit.isDamageBaseHeal) ? (RefHealth * hit.Heal) : hit.Heal;
			heal += baseHeal;
			float healNoise = baseHeal * 0.01f;
			heal += UnityEngine.Random.Range(-healNoise, healNoise);
			Health += heal;
			Health = Mathf.Min(Health, RefHealth);
			hitStat.heal = heal;
		}
		if (hit.SkillBuff != null)
		{
			unitBuffs.AddBuff(hit.SkillBuff);
			hitStat.SetStatByType(hit.SkillBuff.BuffType);
		}
		// Each hit rerolls both statuses and overwrites any earlier stun or silence.
		isStunned = IsAddBuffChance(hit.StunChance);
		isSilenced = IsAddBuffChance(hit.SilenceChance);
		hitStat.isStun = isStunned;
		hitStat.isSilence = isSilenced;
		// Only single-target hits can trigger a counterattack: this unit takes an instant turn
		// against the source.
		if (hit.hitTarget == Hit.HitTarget.Single && HeroDef.CounterAttackChance > UnityEngine.Random.Range(0, 100))
		{
			ForcedTarget = source;
			BattleController.Instance.GetTeam(TeamID, false).InstantHeroTurn = this;
			TurnValue--;
		}
		if (damage > 0f)
		{
			GlowEffect(Color.red, 0.25f);
		}
		// Team damage is capped at the health before the hit: 80 damage against 50 health counts
		// 50.
		float damageDone = damage;
		if (damageDone > health)
		{
			damageDone = health;
		}
		BattleController.Instance.TeamDamage(TeamID, damageDone);
		// Deaths are handled in LateUpdate; survivors that took damage gain anger and play the hit
		// animation.
		if (Health <= 0f)
		{
		}
		else if (damage > 0f)
		{
			AddAnger();
			animator.Play("Hit", 0, 0f);
			if (audioSource != null)
			{
				audioSource.PlayOneShot(onTakeDamageSound, audioSource.volume);
			}
		}
		UnitPanel.Instance.UpdateCardStat(this);
		StatInfoPanel.Instance.ShowStat(base.transform.localPosition, hitStat, damageType, 4f);
		return damage;
	}

	public void GlowEffect(Color color, float Duration)
	{
		StartCoroutine(GlowRout(color, Duration));
	}

	/// <summary>
	/// Sets glow to 1, then eases it to 0 over Duration.
	/// </summary>
	public IEnumerator GlowRout(Color color, float Duration)
	{
		yield return new WaitForSeconds(0.02f);
		if (splitParts.Count > 0)
		{
			for (int i = 0; i < splitParts.Count; i++)
			{
				splitParts[i].mesh.material.SetColor("_Black", color);
				splitParts[i].mesh.material.SetFloat("_GlowIntensity", 1f);
				BattleRendering.ChangeMaterialProperty(splitParts[i].mesh.material, "_GlowIntensity", 0f, GoEaseType.SineInOut, Duration);
			}
		}
		else
		{
			thisMesh.material.SetColor("_Black", color);
			thisMesh.material.SetFloat("_GlowIntensity", 1f);
			BattleRendering.ChangeMaterialProperty(thisMesh.material, "_GlowIntensity", 0f, GoEaseType.SineInOut, Duration);
		}
	}

	/// <summary>
	/// Clones leave no gravestone; the body hides 2 seconds later.
	/// </summary>
	public void DeleteSelf()
	{
		isDead = true;
		BattleController.Instance.HeroDied(this);
		animator.Play("Death", 0, 0f);
		if (!isClone)
		{
			BattleController.Instance.InstantiateGravestone(TeamID, GridIndex, WidthX, base.transform.position, new Sorting("Foreground", sortingOrder));
		}
		Invoke("DeactivateBody", 2f);
	}

	public void DeactivateBody()
	{
		base.gameObject.SetActive(false);
	}

	public void FinishTurn()
	{
		BattleController.Instance.TurnEnd();
	}

	/// <summary>
	/// Spends all anger and raises the battle-wide highlight that TryCastStrongAttack waits on.
	/// </summary>
	public virtual void StrongAttack()
	{
		CurrentAnger = 0;
		BattleController.Instance.AttackHighlight = true;
		AttackHighlight = true;
		UnitPanel.Instance.UpdateCardStat(this);
	}

	public virtual void UltimateAttack()
	{
		List<HeroAI> teamHeroes = BattleController.Instance.GetTeam(TeamID, isInverseTeam: false).teamHeroes;
		BattleController.Instance.AttackHighlight = true;
		AttackHighlight = true;
		UnitPanel.Instance.UpdateCardStat(this);
	}

	/// <summary>
	/// The side comes from the sign of InitPos.x. Example: with InitPos.x -10, pos.x -5 and the
	/// unit at -10, Distance becomes 5 and Move starts. Calls made while moving shift InitPos 5
	/// toward the center instead.
	/// </summary>
	public void UpdatePos(Vector3 pos)
	{
		float side = (InitPos.x < 0f) ? -1f : 1f;
		if (!inAction)
		{
			if (Mathf.Abs(InitPos.x) > Mathf.Abs(pos.x))
			{
				Distance = Mathf.Abs(InitPos.x - 5f * side - base.transform.localPosition.x);
				Debug.Log(Distance);
				inAction = true;
				animator.Play("Move", 0, 0f);
			}
		}
		else
		{
			InitPos.x -= 5f * side;
		}
	}

	public void EndMove()
	{
		inAction = false;
	}

	public void SplashScreen()
	{
		BattleController.Instance.CreateSplashScreen(this);
	}

	/// <summary>
	/// Needs CurrentTarget for sorting and position. Instances face y 180 unless TeamID is 1.
	/// </summary>
	public void SetOnHitEffect(int HitID)
	{
		GameObject effect = null;
		MeshRenderer meshRenderer = null;
		if (HitID < HeroHits.Count)
		{
			if (HeroHits[HitID].onHitEffect != null && HeroHits[HitID].onHitEffect.Effect != null)
			{
				Hit.OnHitEffect onHitEffect = HeroHits[HitID].onHitEffect;
				if (onHitEffect.Mesh != null)
				{
					onHitEffect.Mesh.sortingLayerName = "Foreground";
					if (onHitEffect.SoritngOffset != 0)
					{
						onHitEffect.Mesh.sortingOrder = onHitEffect.SoritngOffset + CurrentTarget.sortingOrder;
					}
					else
					{
						onHitEffect.Mesh.sortingOrder = CurrentTarget.sortingOrder + 5;
					}
				}
				if (HeroHits[HitID].onHitEffect.Type == Hit.OnHitEffect.OnHitEffectType.Bone)
				{
					HeroHits[HitID].onHitEffect.Effect.transform.position = CurrentTarget.transform.position;
					effect = HeroHits[HitID].onHitEffect.Effect;
					meshRenderer = HeroHits[HitID].onHitEffect.Mesh;
				}
				else
				{
					effect = UnityEngine.Object.Instantiate(HeroHits[HitID].onHitEffect.Effect, BattleController.Instance.HeroesRoot);
					effect.SetActive(true);
					Debug.Log(CurrentTarget);
					effect.transform.position = CurrentTarget.transform.position;
					meshRenderer = effect.GetComponent<MeshRenderer>();
					Vector3 rotation = Vector3.zero;
					rotation.y = ((TeamID != 1) ? 180 : 0);
					effect.transform.rotation = Quaternion.Euler(rotation);
				}
			}
		}
		else
		{
			Debug.LogError("Wrong hit ID");
		}
	}

	/// <summary>
	/// Spawns at the scene root and flies from Weapon to one unit above the target's Pivot, sorted
	/// 2 above the target.
	/// </summary>
	public void CreateProjectile(int HitID)
	{
		if (HitID < HeroHits.Count)
		{
			if (HeroHits[HitID].Projectile == null)
			{
				return;
			}
			if (CurrentTarget != null)
			{
				GameObject projectileObject = UnityEngine.Object.Instantiate(HeroHits[HitID].Projectile, null);
				projectileObject.SetActive(true);
				Projectile projectile = projectileObject.GetComponent<Projectile>();
				Sorting sorting = new Sorting("Foreground", CurrentTarget.sortingOrder + 2);
				projectile.Initialize(Weapon.transform.position, CurrentTarget.Pivot.transform.position + Vector3.up, sorting);
			}
			else
			{
				Debug.Log("Create projectile: target is null or dead");
			}
		}
		else
		{
			Debug.LogError("Wrong hit ID");
		}
	}

	/// <summary>
	/// Calls EnteringIdle with isAnimEnd true.
	/// </summary>
	public void NextAnimation(int id)
	{
		LogController.Log("Next anim", LogController.LogType.Info);
		EnteringIdle();
	}
}
