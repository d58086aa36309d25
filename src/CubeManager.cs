/*
 * Keeps the cubes that sit on a grid of merge cells, turret cells and one ashcan cell, and keeps
 * SaveData in step with where each cube is. The constructor locks cells by the saved unlock
 * counts, restores saved cubes and subscribes to upgrade and UI events. AddCube spawns a cube and
 * passes it to TryToMergeCube, which pairs it with a matching cube; MergeCube animates the pair,
 * deletes both and spawns one cube a level higher. DropCube handles a dragged cube: it picks the
 * nearest container, then snaps the cube back, merges, swaps, moves or sells it. cubeList is the
 * shared registry that the counters and queries read.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class CubeManager
{
	Transform mergePlaneCenterPoint;
	/// <summary>
	/// Index i in each list is also the save slot index passed to CONTAINER_CUBE_DATA_LOAD and
	/// CONTAINER_CUBE_DATA_CLEAR.
	/// </summary>
	List<CubeContainer> containerOnMerge, containerOnTurret;
	public List<CubeContainer> ContainerOnTurretList { get { return containerOnTurret; } }
	CubeContainer ashcan;

	public int ContainerIndexOnMerge(CubeContainer container)
	{
		return containerOnMerge.IndexOf(container);
	}

	public int ContainerIndexOnTurret(CubeContainer container)
	{
		return containerOnTurret.IndexOf(container);
	}

	/// <summary>
	/// Holds merge cells, then turret cells, then the ashcan, copied once in the constructor;
	/// GetCloseContainer scans it in this order.
	/// </summary>
	List<CubeContainer> allContainers;

	/// <summary>
	/// Every cube made by AddCube is added here; DeleteCube and the merge callback remove cubes
	/// from it.
	/// </summary>
	public List<Cube> cubeList;
	/// <summary>
	/// One effect instance, made once and moved between containers by ShowDropPointTip.
	/// </summary>
	ParticleSystem dropPointEffect;
	GameObject sellCubeTip;

	// 放置开关
	/// 关卡开场流程的控制
	public bool EnableSelling { get; set; }
	/// <summary>
	/// ShouldPlaceBack and the sell branch of DropCube read the selling, build and turret-to-cube
	/// switches.
	/// </summary>
	public bool EnableTurretSelling { get; set; }
	public bool EnableCubeSelling { get; set; }
	public bool EnableTurretBuild { get; set; }
	public bool EnableTurretToCube { get; set; }
	public bool EnableCubeTurretSwap { get; set; }
	public bool EnableTurretCubeSwap { get; set; }
	public bool LimitCubeNum { get; set; }
	public bool EnableBuyCubes { get; set; }

	public CubeContainer AshcanContainer { get { return ashcan; } }

	public CubeManager(Transform mergePlaneCenterPoint, List<CubeContainer> containerOnMerge, List<CubeContainer> containerOnTurret, CubeContainer ashcan)
	{
		// Every switch starts on except LimitCubeNum.
		EnableSelling = true;
		EnableTurretSelling = true;
		EnableCubeSelling = true;
		EnableTurretBuild = true;
		EnableTurretToCube = true;
		EnableCubeTurretSwap = true;
		EnableTurretCubeSwap = true;
		LimitCubeNum = false;
		EnableBuyCubes = true;

		this.mergePlaneCenterPoint = mergePlaneCenterPoint;
		this.containerOnMerge = containerOnMerge;
		this.containerOnTurret = containerOnTurret;
		this.ashcan = ashcan;

		allContainers = new List<CubeContainer>();
		allContainers.AddRange(containerOnMerge);
		allContainers.AddRange(containerOnTurret);
		allContainers.Add(ashcan);

		cubeList = new List<Cube>();
		// The drop marker starts hidden until ShowDropPointTip finds a container in range.
		dropPointEffect = MonoBehaviour.Instantiate(Resources.Load<ParticleSystem>(GameSettings.RES_DROP_POINT_EFFECT));
		dropPointEffect.gameObject.SetActive(false);

		// Locks each cell whose 1-based position is greater than the saved unlock count, with the
		// count capped at the game maximum.
		FlushNewMergeContainer();
		FlushNewTurretContainer();

		for (int i = 0; i < containerOnMerge.Count; ++i)
		{
			// Cell i is unlocked when i+1 is no more than the saved count; for example, a count of
			// 3 unlocks indexes 0 to 2. Only unlocked cells get their saved cube back.
			containerOnMerge[i].Locked = i + 1 > SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE;
			if (!containerOnMerge[i].Locked)
			{
				System.Tuple<CubeSetting.ColorType, int> cubeLoad = SaveData.CONTAINER_CUBE_DATA_LOAD(SaveData.CONTAINER_DATA_TYPE.MERGE, i);
				if (cubeLoad != null)
				{
					// assignMod true keeps the saved colour and cell, and loadModel true skips
					// writing the same data back.
					AddCube(cubeLoad.Item2, true, cubeLoad.Item1, containerOnMerge[i], true);
				}
			}
		}
		for (int i = 0; i < containerOnTurret.Count; ++i)
		{
			containerOnTurret[i].Locked = i + 1 > SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE;
			if (!containerOnTurret[i].Locked)
			{
				System.Tuple<CubeSetting.ColorType, int> cubeLoad = SaveData.CONTAINER_CUBE_DATA_LOAD(SaveData.CONTAINER_DATA_TYPE.TURRET, i);
				if(cubeLoad != null)
				{
					AddCube(cubeLoad.Item2, true, cubeLoad.Item1, containerOnTurret[i], true);
				}
			}
		}
		// Applies the current upgrades to the restored cubes before the event listeners are added.
		UpdateCubeProperty();
		Messenger<UpgradeData.UpgradeDataType>.AddListener(DLEvents.UI_UPGRADES, Updates_Listener);
		Messenger.AddListener(DLEvents.UI_UPDATE_CARD_LIST, UpdateCubeProperty);
		Messenger.AddListener(DLEvents.UI_DOUBLE_ATTACK, UpdateCubeProperty);
		Messenger.AddListener(DLEvents.UI_AUTO_MERGE_SWITCH, AutoMergeSwitch_Listener);
	}

	/// <summary>
	/// Runs only when the garbage collector finalizes the manager, and removes the same four
	/// handlers the constructor added.
	/// </summary>
	~CubeManager()
	{
		Messenger<UpgradeData.UpgradeDataType>.RemoveListener(DLEvents.UI_UPGRADES, Updates_Listener);
		Messenger.RemoveListener(DLEvents.UI_UPDATE_CARD_LIST, UpdateCubeProperty);
		Messenger.RemoveListener(DLEvents.UI_DOUBLE_ATTACK, UpdateCubeProperty);
		Messenger.RemoveListener(DLEvents.UI_AUTO_MERGE_SWITCH, AutoMergeSwitch_Listener);
	}

	public void FlushNewMergeContainer()
	{
		// For example, a saved count of 5 gives locked cells from index 5 onward; a count above
		// the maximum is reduced to the maximum.
		int cellsCanBeUnlocked = SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE;
		if (cellsCanBeUnlocked>GameSettings.MAX_MERGE_CONTAINER_VALUE)
		{
			cellsCanBeUnlocked = GameSettings.MAX_MERGE_CONTAINER_VALUE;
		}
		for (int i = 0; i < containerOnMerge.Count; ++i)
		{
			containerOnMerge[i].Locked = i+1 > cellsCanBeUnlocked;
		}
	}

	public void FlushNewTurretContainer()
	{
		int cellsCanBeUnlocked = SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE;
		if (cellsCanBeUnlocked > GameSettings.MAX_TURRET_CONTAINER_VALUE)
		{
			cellsCanBeUnlocked = GameSettings.MAX_TURRET_CONTAINER_VALUE;
		}
		for (int i = 0; i < containerOnTurret.Count; ++i)
		{
			containerOnTurret[i].Locked = i + 1 > cellsCanBeUnlocked;
		}
	}

  /// <summary>
  /// With assignMod false, picks a random free merge cell and a random unlocked colour and plays
  /// the fly-in. With assignMod true, uses the given cell and colour and lands the cube at once.
  /// Returns null, with an error effect and sound, when no container is found. loadModel true skips
  /// saving.
  /// </summary>
  public Cube AddCube(int cubeLevel, bool assignMod, CubeSetting.ColorType colorType = CubeSetting.ColorType.yellow, CubeContainer assignContainer = null, bool loadModel = false)
	{
		if (!assignMod)
		{
			// Only unlocked, empty merge cells are candidates; when there are none,
			// assignContainer keeps what the caller passed, which may be null.
			List<CubeContainer> emptyContainerOnMerge = new List<CubeContainer>();
			foreach (var merge in containerOnMerge)
			{
				if (!merge.Locked && !merge.Cube)
				{
					emptyContainerOnMerge.Add(merge);
				}
			}
			if (emptyContainerOnMerge.Count > 0)
			{
				assignContainer = emptyContainerOnMerge[Random.Range(0, emptyContainerOnMerge.Count)];
			}
		}

    if (assignContainer)
    {
			if (!assignMod)
			{
				int unlockedCubeCount = SaveData.UNLOCKED_CUBE.VALUE;
				CubeSetting.ColorType[] colorTypes = System.Enum.GetValues(typeof(CubeSetting.ColorType)) as CubeSetting.ColorType[];

				// The int overload of Random.Range excludes its maximum, so the colour comes from
				// the first UNLOCKED_CUBE enum values in declaration order; for example, a value
				// of 2 picks one of the first two colours.
				int randomIndex = UnityEngine.Random.Range(0, unlockedCubeCount);
				colorType = colorTypes[randomIndex];
			}
			GameObject cubeObj = MonoBehaviour.Instantiate(Resources.Load<GameObject>(CubeSetting.CubePath(colorType)));
      Cube cube = cubeObj.GetComponent<Cube>();
      cube.Container = assignContainer;
			cubeObj.layer = LayerMask.NameToLayer(GameSettings.LAYER_CUBE);
      cubeObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
			cubeObj.transform.localPosition = Vector3.zero;

			// 信息设置
			cube.InitializeCubeBaseProperty(CubeSetting.FightType.cube, colorType, 1, 1, cubeLevel);
			cubeList.Add(cube);

			// Idle Animation
			FIMSpace.Jiggling.FJiggling_Simple fji = cubeObj.gameObject.AddComponent<FIMSpace.Jiggling.FJiggling_Simple>();
			fji.JiggleTiltValue = 10f;
			fji.JiggleFrequency = 24f;

			if (assignMod)
			{
				// A cube at the crater upgrade level, which Updates_Listener keeps as the lowest
				// level, gets the soft constant jiggle on a merge cell; other levels get a
				// squash-and-stretch jiggle.
				if (cube.CubeLevel == SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater))
				{
					if (cube.Container is ContainerOnMerge)
					{
						LowLevelCubeIdleAnimation(fji);
					}
				}
				else
				{
					fji.RotationAxesMultiplier = new Vector3(0.5f, 0.5f, 0.5f);
					fji.ScaleAxesMultiplier = new Vector3(1, -4, 1f);
				}
				fji.StartJiggle();

				// Cubes on a merge cell pop their label and try to auto-merge after 0.2s; cubes on
				// a turret cell switch to turret fight type and refresh the double-attack
				// particle.
				if (cube.Container is ContainerOnMerge)
				{
					cube.labelContainer.DOScale(1.8f, 0.15f).SetEase(Ease.OutExpo).OnComplete(
						delegate ()
						{
							cube.labelContainer.DOScale(1f, 0.2f).SetEase(Ease.OutBounce);
						}
					);
					TryToMergeCube(cube, 0.2f);
				}
				else if (cube.Container is ContainerOnTurret)
				{
					cube.FightTypeState = CubeSetting.FightType.turret;
					CheckAdsAttackX2State(cube);
				}
			}
			else
			{
				// Cubes fly in
				cubeObj.transform.localScale = Vector3.one * 0.1f;
				Sequence sequence = DOTween.Sequence();
				sequence.Append(assignContainer.transform.DOScale(1.5f, 0.15f).SetEase(Ease.OutExpo));
				sequence.Append(assignContainer.transform.DOScale(1f, 0.25f).SetEase(Ease.InExpo));

				cubeObj.transform.localPosition = new Vector3(0f, 3f, 0f);
				fji.JiggleDecelerate = 2.2f;
				fji.JiggleFrequency = 12f;
				fji.ScaleAxesMultiplier = new Vector3(2f, 4f, 2f);
				fji.RotationAxesMultiplier = Vector3.one;
				fji.StartJiggle();
				cubeObj.transform.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.InExpo).OnComplete(
					delegate ()
					{
						fji.JiggleDecelerate = 1.75f;
						fji.JiggleFrequency = 24f;
						fji.ScaleAxesMultiplier = new Vector3(1, -4, 1f);
						fji.RotationAxesMultiplier = Vector3.zero;
						fji.StartJiggle();
						Messenger<Cube, int>.Broadcast(TutorialEvents.CUBE_SETTLED, cube, CountNormalCubes());
					}
				);
				// At 0.8s, after the landing jiggle, the cube switches to the soft idle jiggle.
				DOVirtual.DelayedCall(0.8f, delegate () {
					LowLevelCubeIdleAnimation(fji);
				});
				// The 0.5s merge wait overlaps the 0.4s fall, so a merge can start just after
				// landing.
				TryToMergeCube(cube, 0.5f);
				DoozyUI.UIManager.PlaySound("NewCube");
			}

			if (!loadModel)
			{
				SaveData.CONTAINER_CUBE_DATA_SAVE(cube);
			}
			return cube;
		}
		else
		{
			// The loaded prefab is set to play once and destroy itself, then spawned at the merge
			// plane centre.
			ParticleSystem noGridTip = Resources.Load<ParticleSystem>(GameSettings.RES_NO_GRID_TIP_EFFECT);
			var main = noGridTip.main;
			main.loop = false;
			main.stopAction = ParticleSystemStopAction.Destroy;
			MonoBehaviour.Instantiate(noGridTip, mergePlaneCenterPoint.position, Quaternion.identity);
			DoozyUI.UIManager.PlaySound("Error");
			CheckCubeSellingTutor();
			return null;
		}
		
  }

	// 检查新手引导
	void CheckCubeSellingTutor()
	{
		// The selling tip shows at most once, and only to a player who has never sold a cube and
		// is past the MOVE_TURRET tutorial phase. The pass flag is set before the tip is shown.
		if (SaveData.SOLD_CUBE.VALUE)
			return;
		if (SaveData.CUBE_SELLING_PASSED.VALUE)
			return;
		if (SaveData.TUTORIAL_PHASE.VALUE <= TutorialPhase.MOVE_TURRET)
			return;

		SaveData.CUBE_SELLING_PASSED.VALUE = true;
		TutorialController.Instance.ShowCubeSellingTip();
  }

	void AutoMergeSwitch_Listener()
	{
		// MergeCube locks both cubes at once, so later passes of this loop skip cubes already
		// paired. cubeList changes only in delayed callbacks, so the foreach is not disturbed.
		foreach(var cube in cubeList)
		{
			if (!cube.Locked && cube.Container is ContainerOnMerge)
			{
				TryToMergeCube(cube, 0.2f);
			}
		}
	}

	/// <summary>
	/// Returns true when a merge was scheduled. The partner is the first cube in cubeList that is
	/// unlocked, not being dragged, on a merge cell, a different cube, and of the same level and
	/// colour. It does nothing when auto-merge is off or there are fewer than two cubes.
	/// </summary>
	bool TryToMergeCube(Cube cube, float waitTime)
	{
		if (!SaveData.AUTO_MERGE_SWITCH.VALUE)
			return false;
		if (cubeList.Count < 2) return false;
		Cube otherCube = null;
		otherCube = cubeList.Find(temp => !temp.Locked && !temp.Dragging && temp.CubeLevel == cube.CubeLevel &&
		temp.ColorType == cube.ColorType &&
		temp != cube && temp.Container is ContainerOnMerge);
		if (otherCube != null)
		{
			MergeCube(cube, otherCube, waitTime);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Merges two cubes.   
	/// NOTICE: 	1.animationTime + waitTime (should) greater than Max(Jiggling of two cube)   
	///						2.animationTime default value = 0.6f
	/// </summary>
	/// <param name="c1"> SOURCE cube </param>
	/// <param name="c2"> TARGET cube </param>
	/// <param name="waitTime"> how long to wait before doing anything </param>
	/// <param name="animationTime"></param>
	void MergeCube(Cube c1, Cube c2, float waitTime, float animationTime = 0.6f)
	{
		// Locking both cubes now keeps other merges and drops from taking either one during the
		// wait and flight.
		c1.Locked = true;
		c2.Locked = true;
		// The level and colour are read before the delay, so the result does not depend on the
		// cubes' state later.
		int lv = c1.CubeLevel;
		CubeSetting.ColorType colorType = c1.ColorType;
		DOVirtual.DelayedCall(waitTime, delegate () 
		{
			// Unity's overloaded equality treats a destroyed cube as null, so a c1 destroyed
			// during the wait cancels the merge.
			if (c1 != null)
			{
				// c1 flies to 1.75 units above c2's container, so c2 is the cube whose cell keeps
				// the result.
				c1.transform.DOMove(
					new Vector3(c2.Container.transform.position.x, c2.Container.transform.position.y + 1.75f, c2.Container.transform.position.z),
					animationTime,
					false
				).SetEase(Ease.InOutExpo).OnComplete(
					delegate ()
					{
						cubeList.Remove(c1);
						cubeList.Remove(c2);
						CubeSetting.ColorType lostCubeColor = c1.ColorType;
						// The container is read before DeleteCube sets c2.Container to null.
						CubeContainer container = c2.Container;
						DeleteCube(c1);
						DeleteCube(c2);
						// Two level-3 cubes give a level-4 cube in c2's cell. It uses assignMod,
						// so it lands at once and, on a merge cell, can chain into the next merge.
						Cube newGeneratedCube = AddCube(lv + 1, true, colorType, container);
						Messenger<Cube, Cube, Cube>.Broadcast(TutorialEvents.CUBES_MERGED, c1, c2, newGeneratedCube, MessengerMode.DONT_REQUIRE_LISTENER);
						SaveMergeNum(lostCubeColor);
						DoozyUI.UIManager.PlaySound("NewCube");
						newGeneratedCube.PlayEffect();
					}

				);
			}
		});
	}

	void SaveMergeNum(CubeSetting.ColorType cubeColor)
	{
		// The total merge count is increased and broadcast; then the matching per-colour counter
		// is increased for the four colours listed.
		int mergeNum = SaveData.GetInt("excount_cube_merges") + 1;
		SaveData.SetInt("excount_cube_merges", mergeNum);
		Messenger<string, int>.Broadcast(DLEvents.GAME_SIGNAL, "mergecube", mergeNum);

		switch (cubeColor)
		{
			case CubeSetting.ColorType.yellow:
				mergeNum = SaveData.GetInt("excount_cube_merges_yellow") + 1;
				SaveData.SetInt("excount_cube_merges_yellow", mergeNum);
				break;
			case CubeSetting.ColorType.red:
				mergeNum = SaveData.GetInt("excount_cube_merges_red") + 1;
				SaveData.SetInt("excount_cube_merges_red", mergeNum);
				break;
			case CubeSetting.ColorType.green:
				mergeNum = SaveData.GetInt("excount_cube_merges_green") + 1;
				SaveData.SetInt("excount_cube_merges_green", mergeNum);
				break;
			case CubeSetting.ColorType.blue:
				mergeNum = SaveData.GetInt("excount_cube_merges_blue") + 1;
				SaveData.SetInt("excount_cube_merges_blue", mergeNum);
				break;
		}
	}

	/// <summary>
	/// Returns the cube to its current container and does nothing if it has none. The duration is
	/// distance × 0.06 capped at 0.4s; for example, 5 units takes 0.3s.
	/// </summary>
	void PlaceCubeBack(Cube cube)
	{
		if (null == cube.Container)
			return;
		float distance = Vector3.Distance(cube.transform.position, cube.Container.transform.position);
		float speed = distance * 0.06f;
		if (speed > 0.4f)
		{
			speed = 0.4f;
		}
		// Stops any running tween on the transform so the two moves do not fight.
		cube.transform.DOKill();
		cube.transform.DOLocalMove(
			Vector3.zero,
			speed,
			false
		).SetEase(Ease.InExpo)
		.OnComplete(
			delegate ()
			{
				if(cube.FightTypeState == CubeSetting.FightType.cube)
					cube.gameObject.GetComponent<FIMSpace.Jiggling.FJiggling_Simple>().StartJiggle();
				else if (cube.FightTypeState == CubeSetting.FightType.turret)
					cube.Turret.gameObject.GetComponent<FIMSpace.Jiggling.FJiggling_Simple>().StartJiggle();
				// The cube stays locked until it is back in place, then tutorial listeners hear it
				// settled as a cube or a turret.
				cube.Locked = false;
				CheckAdsAttackX2State(cube);
				if (cube.FightTypeState == CubeSetting.FightType.cube)
					Messenger<Cube, int>.Broadcast(TutorialEvents.CUBE_SETTLED, cube, CountNormalCubes());
				else if (cube.FightTypeState == CubeSetting.FightType.turret)
					Messenger<Cube, bool>.Broadcast(TutorialEvents.TURRET_SETTLED, cube, false);
			}
		);
	}

	/// <summary>
	/// Returns true when the switches forbid the target: a sale when selling is off overall or for
	/// this fight type, a turret moved onto a merge cell, or a cube moved onto a turret cell. A
	/// null target returns false.
	/// </summary>
	bool ShouldPlaceBack(Cube cube, CubeContainer newContainer)
	{
		if (null == newContainer)
			return false;

		CubeSetting.FightType fight = cube.FightTypeState;
		if (newContainer is ContainerOnAshcan)
		{
			if (!EnableSelling)
				return true;
			else
			{
				if (fight == CubeSetting.FightType.turret && !EnableTurretSelling)
					return true;
				else if (fight == CubeSetting.FightType.cube && !EnableCubeSelling)
					return true;
			}
		}

		if (fight == CubeSetting.FightType.turret)
		{
			if (newContainer is ContainerOnMerge && !EnableTurretToCube)
				return true;
		}
		else if (fight == CubeSetting.FightType.cube)
		{
			if (newContainer is ContainerOnTurret && !EnableTurretBuild)
				return true;
		}

		return false;
	}

	/// <summary>
	/// move the cube to new container
	/// </summary>
	/// <param name="cube">Cube.</param>
	/// <param name="newContainer">New container.</param>
	public void DropCube(Cube cube, CubeContainer newContainer = null)
	{
		// The cube stays locked until its move-back finishes, so auto-merge cannot pick it
		// mid-drop.
		cube.Locked = true;
		dropPointEffect.gameObject.SetActive(false);
		CubeContainer oldContainer = cube.Container;
		if (newContainer == null)
		{
			// Without a given target, the nearest unlocked container in range is used, falling
			// back to the cube's own container.
			newContainer = GetCloseContainer(cube);
		}
		if (ShouldPlaceBack(cube, newContainer)) 
		{
			PlaceCubeBack(cube);
			return;
		}
		float distance = Vector3.Distance(newContainer.transform.position, oldContainer.transform.position);
		// Sets the swap duration: distance × 0.08 capped at 0.3s; for example, 2.5 units gives
		// 0.2s.
		float speed = distance * 0.08f;
		if (speed > 0.3f)
		{
			speed = 0.3f;
		}
		// Read before any reassignment and passed on with TURRET_SETTLED.
		bool diffContainer = newContainer != oldContainer;

		if (newContainer == oldContainer)
		{
			PlaceCubeBack(cube);
		}
		else
		{
			// The target holds a cube that is not mid-animation: a matching colour and level means
			// a manual merge, otherwise a swap.
			if (newContainer.Cube && !newContainer.Cube.Locked)
			{
				if (newContainer.Cube.ColorType == cube.ColorType && newContainer.Cube.CubeLevel == cube.CubeLevel)
				{
					// When both cubes are manually dragged and then merged
					cube.FightTypeState = CubeSetting.FightType.cube;
					newContainer.Cube.FightTypeState = CubeSetting.FightType.cube;
					Messenger<Cube, Cube>.Broadcast(TutorialEvents.MANUAL_MERGE_BEGIN, cube, newContainer.Cube);
					// The merge has no wait and a 0.2s flight, and the result goes into the
					// target's cell; the return skips the move-back below.
					MergeCube(cube, newContainer.Cube, 0f, 0.2f);
					return;
				}
				else
				{
					// Swap: c is the occupant of the dragged cube's cell and c2 the target's
					// occupant. Each save entry is cleared while its cube still points at the old
					// cell and written again after the containers are exchanged.
					newContainer.Cube.Locked = true;
					// Current Cube ->(oldContainer)
					//             <-(newContainer) de Cube
					Cube c = oldContainer.Cube;
					Cube c2 = newContainer.Cube;

					SaveData.CONTAINER_CUBE_DATA_CLEAR(c);
					SaveData.CONTAINER_CUBE_DATA_CLEAR(c2);
					c.Container = null;
					c2.Container = null;
					c.Container = newContainer;
					c2.Container = oldContainer;
					SaveData.CONTAINER_CUBE_DATA_SAVE(c);
					SaveData.CONTAINER_CUBE_DATA_SAVE(c2);
					if (c.Container is ContainerOnMerge)
					{
						// Raises c briefly while it travels to its new merge cell.
						c.transform.DOLocalMoveY(c.transform.position.y + 0.8f, speed * 0.95f, false).SetEase(Ease.OutExpo);
					}
					// The displaced cube slides into the dragged cube's old cell, then unlocks and
					// tries to auto-merge there.
					c2.transform.DOLocalMove(
						Vector3.zero,
						speed,
						false
					).SetEase(Ease.OutExpo).OnComplete(
						delegate ()
						{
							c2.Locked = false;
							TryToMergeCube(c2, 0f);
						}
					);

					if (c2.Container is ContainerOnMerge)
					{
						c2.FightTypeState = CubeSetting.FightType.cube;
					}
					else if (c2.Container is ContainerOnTurret)
					{
						c2.FightTypeState = CubeSetting.FightType.turret;
					}

				}
			}
			else
			{
				// A speed of 0 starts the move-back at once. Only an empty target is taken; if the
				// target's cube is locked, cube.Container is unchanged and the cube returns to its
				// old cell.
				speed = 0f;

				if (!newContainer.Cube)
				{
					SaveData.CONTAINER_CUBE_DATA_CLEAR(cube);
					cube.Container = newContainer;
					SaveData.CONTAINER_CUBE_DATA_SAVE(cube);
				}

				// Fires when a cube that ends on a turret cell was dropped onto a turret cell.
				if(cube.Container is ContainerOnTurret && newContainer is ContainerOnTurret)
				{
					Messenger<string, object, object>.Broadcast(TutorialEvents.SIMPLE_TRIGGER, TutorialEvents.TRIGGER_TURRET_MOVED);
				}
			}
		}

		// move back
		DOVirtual.DelayedCall(speed * 0.6f, delegate () 
		{
			float moveBackSpeed = Vector3.Distance(cube.transform.position, newContainer.transform.position) * 0.06f;
			if (moveBackSpeed > 0.4f)
			{
				moveBackSpeed = 0.4f;
			}
			cube.transform.DOKill();
			cube.transform.DOLocalMove(
				Vector3.zero,
				moveBackSpeed,
				false
			).SetEase(Ease.InExpo).
			OnComplete(
				delegate ()
				{
					if(cube.FightTypeState == CubeSetting.FightType.cube)
						cube.gameObject.GetComponent<FIMSpace.Jiggling.FJiggling_Simple>().StartJiggle();
					else if (cube.FightTypeState == CubeSetting.FightType.turret)
						cube.Turret.gameObject.GetComponent<FIMSpace.Jiggling.FJiggling_Simple>().StartJiggle();
					cube.Locked = false;
					// The ashcan branch checks the selling switches again once the cube arrives.
					// With 3 or fewer cubes it shows a tip and returns the cube. At the crater
					// level + 3 or higher it asks for confirmation; for example, with crater level
					// 2, level 5 needs confirmation.
					if (newContainer is ContainerOnAshcan)
					{
						if (EnableSelling)
						{
							bool sellingCondition = true;
							if(cube.FightTypeState == CubeSetting.FightType.cube && !EnableCubeSelling)
							{
								sellingCondition = false;
							}
							else if (cube.FightTypeState == CubeSetting.FightType.turret && !EnableTurretSelling)
							{
								sellingCondition = false;
							}
							if (sellingCondition)
							{
								if (cubeList.Count <= 3)
								{
									// Dropping onto oldContainer sends the cube back through the
									// normal move path.
									UICaller.SHOW_TIP(UICaller.TipType.onlyTip, I2.Loc.ScriptLocalization.SellCubeTip_NoMoreCube, () => { DropCube(cube, oldContainer); });
								}
								else if (cube.CubeLevel >= SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater) + 3)
								{
									UICaller.SHOW_TIP(UICaller.TipType.waitForConfirm, I2.Loc.ScriptLocalization.SellCubeTip_HeighLevelCube,
										() =>
										{
											SellCube(cube);
										},
										() =>
										{
											DropCube(cube, oldContainer);
										}
									);
								}
								else
								{
									SellCube(cube);
									Messenger<Cube>.Broadcast(TutorialEvents.CUBE_SOLD, cube);
								}
							}
							else
							{
								DropCube(cube, oldContainer);
							}
						}
						else
						{
							DropCube(cube, oldContainer);
						}
					}
					else if (newContainer is ContainerOnTurret)
					{
						// On a turret cell the cube stops its constant jiggle and becomes a
						// turret.
						cube.gameObject.GetComponent<FIMSpace.Jiggling.FJiggling_Simple>().ConstantJiggleValue = 0.0f;
						cube.FightTypeState = CubeSetting.FightType.turret;
						Messenger<Cube, bool>.Broadcast(TutorialEvents.TURRET_SETTLED, cube, diffContainer);
					}
					else if (newContainer is ContainerOnMerge)
					{
						cube.FightTypeState = CubeSetting.FightType.cube;
						cube.gameObject.GetComponent<FIMSpace.Jiggling.FJiggling_Simple>().StartJiggle();
						// CUBE_SETTLED is broadcast only when no auto-merge started, since a merge
						// replaces the cube.
						if (!TryToMergeCube(cube, 0f))
						{
							Messenger<Cube, int>.Broadcast(TutorialEvents.CUBE_SETTLED, cube, CountNormalCubes());
						}
					}
					CheckAdsAttackX2State(cube);
				}
			);
		});
		

	}

	public void ShowDropPointTip(Cube cube)
  {
    // Shows the marker at the nearest container only within CONTAINER_RANGE, measured without the
    // drag offset; it is scaled 1 for merge cells, 1.2 for turret cells and 1.5 for the ashcan.
    CubeContainer containerCache = GetCloseContainer(cube);
    if (containerCache && Vector3.Distance(cube.transform.position, containerCache.transform.position) < GameSettings.CONTAINER_RANGE)
    {
      dropPointEffect.transform.localScale = Vector3.one;
      ParticleSystem.MainModule mainPS = dropPointEffect.transform.Find("Rings").GetComponent<ParticleSystem>().main;
      if (containerCache is ContainerOnTurret)
      {
				dropPointEffect.transform.localScale = Vector3.one * 1.2f;
      }
      else if (containerCache is ContainerOnAshcan)
      {
        dropPointEffect.transform.localScale = Vector3.one * 1.5f;
      }
      dropPointEffect.gameObject.SetActive(true);
      dropPointEffect.transform.position = containerCache.transform.position;
    }
    else
    {
      dropPointEffect.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Measures from the cube's position plus DRAG_OFFSET and skips locked containers. Keeps the
  /// closest one within CONTAINER_RANGE; on equal distance, the earlier one in allContainers wins.
  /// With none in range, it returns the cube's own container.
  /// </summary>
  CubeContainer GetCloseContainer(Cube cube)
  {
    float minDistance = 1000;
    float distance = 0;
    CubeContainer closeContainer = cube.Container;
    foreach (CubeContainer container in allContainers)
    {
			if (container.Locked)
				continue;
      distance = Vector3.Distance(cube.transform.position + GameSettings.DRAG_OFFSET, container.transform.position);
      if (distance <= GameSettings.CONTAINER_RANGE && distance < minDistance)
      {
        closeContainer = container;
        minDistance = distance;
      }
    }
    return closeContainer;
  }

	void SellCube(Cube cube)
	{
		// The price comes from the cube level, and the gold is spawned at the ashcan's position.
		uint price = GameSettings.SELL_CUBE_PRICE(cube.CubeLevel);
		float goldSize = GameSettings.GOLD_SIZE_VALUE_SMALL;

		DLSingleton<GameManager>.Instance.AddGoldUnit(price, goldSize, ashcan.transform.position, 1f, 2f);
		DeleteCube(cube);
		// Setting SOLD_CUBE stops CheckCubeSellingTutor from ever showing its tip.
		SaveData.SOLD_CUBE.VALUE = true;
		DoozyUI.UIManager.PlaySound("SellCube");
	}

	/// <summary>
	/// Removes the cube, clears its saved data and destroys it.
	/// </summary>
	/// <param name="cube">Cube.</param>
	void DeleteCube(Cube cube)
	{
		// Clears the save entry while the cube still has its container, then detaches and destroys
		// it; Unity destroys the object at the end of the frame.
		if (cube == null)
			return;
		if (cubeList.Contains(cube))
		{
			cubeList.Remove(cube);
		}
		SaveData.CONTAINER_CUBE_DATA_CLEAR(cube);
		cube.Container = null;
    Object.Destroy(cube.gameObject);
	}

	void Updates_Listener(UpgradeData.UpgradeDataType type)
	{
		// The crater upgrade raises the lowest allowed level: each cube below it is replaced in
		// its cell by a same-colour cube at the new level, which is saved. For example, with a new
		// level of 3, cubes at levels 1 and 2 become level 3.
		if (type == UpgradeData.UpgradeDataType.CubeCrater)
		{
			int newMinLevel = SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater);
			// The cubes are collected first because DeleteCube and AddCube change cubeList.
			List<Cube> cubeNeedToBeDeleted = new List<Cube>();
			foreach (Cube cube in cubeList)
			{
				if (cube.CubeLevel < newMinLevel)
				{
					cubeNeedToBeDeleted.Add(cube);
				}
			}
			while (cubeNeedToBeDeleted.Count > 0)
			{
				Cube cube = cubeNeedToBeDeleted[0];
				CubeSetting.ColorType colorType = cube.ColorType;
				CubeContainer container = cube.Container;
				cubeNeedToBeDeleted.Remove(cube);
				DeleteCube(cube);
				if (null != container)
				{
					// Stops any pulse tween on the cell and resets its scale before the
					// replacement arrives.
					container.DOKill();
					container.transform.localScale = Vector3.one;
					AddCube(newMinLevel, true, colorType, container);
				}
			}
		}
		else
		{
			// Other upgrades only refresh the stats of existing cubes.
			UpdateCubeProperty();
		}
	}

	void UpdateCubeProperty()
  {
    // Refreshes each cube's stats and its double-attack particle.
    foreach (Cube cube in cubeList)
    {
      cube.UpdateProperty();
			CheckAdsAttackX2State(cube);
    }
	}

	void LowLevelCubeIdleAnimation(FIMSpace.Jiggling.FJiggling_Simple fji)
	{
		// The soft idle jiggle for lowest-level cubes on merge cells.
		fji.ConstantJiggleValue = 0.35f;
		fji.RotationAxesMultiplier = new Vector3(0.5f, 0.5f, 0.5f);
		fji.JiggleFrequency = 12f;
	}

	public void ClearAllCubeAndContainerSaveData()
  {
    // Clears every merge and turret slot by index, whether or not it holds a cube.
    for (int i = 0; i < containerOnMerge.Count; ++i)
    {
      SaveData.CONTAINER_CUBE_DATA_CLEAR((int)SaveData.CONTAINER_DATA_TYPE.MERGE, i);
    }
    for (int i = 0; i < containerOnTurret.Count; ++i)
    {
      SaveData.CONTAINER_CUBE_DATA_CLEAR((int)SaveData.CONTAINER_DATA_TYPE.TURRET, i);
    }
  }

	void CheckAdsAttackX2State(Cube cube)
	{
		// The particle is changed only for cubes on a turret cell that have a turret; it shows
		// when the double-attack ad bonus or premium is active.
		if(cube.Container is ContainerOnTurret && null != cube.Turret)
		{
			Transform attackX2 = cube.Turret.transform.Find("AttackX2Particle");
			if (attackX2 != null)
			{
				attackX2.gameObject.SetActive(SaveData.ADS_DOUBLE_ATTACK.VALUE || SaveData.IS_PREMIUM_USER.VALUE);
			}
		}
	}

	public int GetCubeNum()
	{
		return this.cubeList.Count;
	}

	public int CountNormalCubes()
	{
		// Counts only cubes on merge cells; these counts go with CUBE_SETTLED.
		int count = 0;
		foreach(var cube in cubeList)
		{
			if(cube.Container is ContainerOnMerge)
			{
				count++;
			}
		}
		return count;
	}

	public int CountTurretCubes()
	{
		int count = 0;
		foreach (var cube in cubeList)
		{
			if (cube.Container is ContainerOnTurret)
			{
				count++;
			}
		}
		return count;
	}

	public void GetNormalCubes(List<Cube> cubes)
	{
		// Appends to the caller's list without clearing it; a null list is ignored.
		if (cubes != null)
		{
			foreach (var cube in cubeList)
			{
				if (cube.Container is ContainerOnMerge)
				{
					cubes.Add(cube);
				}
			}
		}
	}

	public void GetTurrets(List<Cube> cubes)
	{
		if (cubes != null)
		{
			foreach (var cube in cubeList)
			{
				if (cube.Container is ContainerOnTurret)
				{
					cubes.Add(cube);
				}
			}
		}
	}

	public int GetCubeMaxLevel()
	{
		// Starts at 1, so an empty cubeList gives 1.
		int cubeLv = 1;
		foreach(Cube cube in cubeList)
		{
			if(cube.CubeLevel > cubeLv)
			{
				cubeLv = cube.CubeLevel;
			}
		}
		return cubeLv;
	}



	#region Utility Functions To Get Quantity Of Container

	public void GetUnoccupiedTurretContainer(List<CubeContainer> output)
	{
		// Appends unlocked, empty turret cells to output without clearing it.
		foreach(var turretContainer in ContainerOnTurretList)
		{
			if (!turretContainer.Locked && null == turretContainer.Cube)
			{
				output.Add(turretContainer);
			}
		}
	}

	public bool HasUnoccupiedTurretContainer()
	{
		foreach (var turretContainer in ContainerOnTurretList)
		{
			if (!turretContainer.Locked && null == turretContainer.Cube)
			{
				return true;
			}
		}
		return false;
	}

	public int CountUnlockedMergeCell()
	{
		// Counts the merge cells left unlocked by the current lock state.
		int count = 0;
		for (int i = 0; i < containerOnMerge.Count; ++i)
		{
			if (!containerOnMerge[i].Locked)
			{
				count++;
			}
		}
		return count;
	}

	public int CountUnlockedTurretCell()
	{
		int count = 0;
		for (int i = 0; i < containerOnTurret.Count; ++i)
		{
			if (!containerOnTurret[i].Locked)
			{
				count++;
			}
		}
		return count;
	}

	#endregion
}
