/*
 * Runs a scripted combat tutorial as a queue of steps on a ContinuesPath. Each P-prefixed helper
 * appends a step instead of acting at once, and Update ticks the path every frame, so steps run in
 * the order they were queued. A step that returns Statuses.Wait holds the path until its condition
 * is met. InitMap queues the opening stages, and OnBotDie queues the next stage as each tutorial
 * bot dies; some stages first replace the path, which drops any steps still pending. Steps drive
 * the UI by writing keys into Main.Instance.Data (message windows, sticker visibility, guide
 * arrows and the skip button), toggle waypoint objects, and spawn scripted bots through a
 * TutorialBotController.
 */
using UnityEngine;
using DalriVex.FSM;
using DalriVex.Center;
using System.Linq;
using System;
using System.IO;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2
{
	/// <summary>
	/// Marks one tutorial waypoint; IsReachWaypoint measures distance to the waypoint object, and
	/// PWaitForMove hides it once it is reached.
	/// </summary>
	class WaypointInfo : MonoBehaviour
	{
		public GameObject waypoint;
	}

	public class TutorialLevel : Level
	{
		

        /// <summary>
        /// This is true, so the third bot death ends the tutorial through ForceEndTutorial.
        /// </summary>
        readonly bool TUTORIAL_WITHOUT_PRACTICE = true;

		#region Private Consts
		// data
		const string btnSkip = "tutorial_btn_skip";
		/// <summary>
		/// Data keys for the message text and the two message windows; PSetMessage shows at most
		/// one window at a time.
		/// </summary>
		const string message = "tutorial_text_message";
		const string messageWindowLeft = "tutorial_window_left";
		const string messageWindowRight = "tutorial_window_right";

		#endregion

        #region Variables

        /// <summary>
        /// Filled in Awake from the children of the "waypoints" transform; the indices passed to
        /// PSetWaypoint and PWaitForMove refer to this array.
        /// </summary>
        WaypointInfo[] waypoints;
        /// <summary>
        /// Created in Awake, before InitMap queues steps on it. SerchingGrenade, ForceEndTutorial
        /// and FreePractice replace it, which discards any steps still queued.
        /// </summary>
        ContinuesPath path;
        /// <summary>
        /// Set by the skip button and cleared at the start of every timed wait, so a press only
        /// shortens the wait running at that moment.
        /// </summary>
        bool needSkip;

        /// <summary>
        /// Created in Start. It is used only inside queued steps, and those run from Update, which
        /// comes after Start.
        /// </summary>
        TutorialBotController controller;

        /// <summary>
        /// Counts the deaths reported to OnBotDie and selects which stage to queue next.
        /// </summary>
        int numOfDeadBot = 0;

        #endregion

        /// <summary>
        /// SetSpawnWayPoint matches this id against LevelMapInfo.WayPoints, so the player first
        /// respawns only at waypoints with this id.
        /// </summary>
        private int playerSpawnWayPointId = 7;
        /// <summary>
        /// Selects which message window PSetMessage shows.
        /// </summary>
        enum GirlPos { Left, Right };

        #region Mono

        public override void InitMap(DalriVex.FlatArmy2.Stuff.Map map)
        {
            // Narrows the respawn points before the Greetings step respawns the local player, so
            // that first respawn uses waypoint id 7.
            base.InitMap(map);
            SetSpawnWayPoint(playerSpawnWayPointId);
            Greetings();
            MovementBasics();
            FirstBlood();
        }

        public override void Awake()
        {
            base.Awake();

            // Every child of "waypoints" needs a WaypointInfo component. All of them stay hidden
            // until PSetWaypoint shows one.
            waypoints = transform.Find("waypoints").GetChilds().Select(o => o.GetComponent<WaypointInfo>()).ToArray();

            foreach (var waypoint in waypoints)
                waypoint.gameObject.SetActive(false);

            // Equips the first armory weapon whose damage type is Rifle.
            var rifle = CharacterData.Instance.ArmoryInfo.Weapons.FirstOrDefault(o => o.StuffWeapon.DamageType == DamageTypeEnum.Rifle);
            CharacterData.Instance.ArmoryInfo.EquipWeapon(rifle);

            {
                Options.IsBloodEnabled = true;
            } 


            // None with false hides every sticker and clears its guide. Because skip visibility is
            // the inverse of state, this also shows the skip button.
            UpdateControls(StickerType.None, false, GuideDirectionEnum.None);
            #region Definde actions
            path = new ContinuesPath();


            #endregion
        }

        void Start()
        {
            // The stats handler logs tutorial completion and unlocks the achievement once end-game
            // stats arrive after the room ends.
            BindChangeField("update_end_game_stats", OnEndGameStatsRecived);
            BindEvent(btnSkip, OnSkipButton);
            controller = new TutorialBotController(Main.Instance.PhotonClient);

        }

        void Update()
        {
            // Advances the queued steps once per frame.
            if (path != null)
                path.Update();
        }

        void OnSkipButton()
        {
            needSkip = true;
        }

        void OnEndGameStatsRecived()
        {
            SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
            Analytics.LogTutorial("Combat", "completed");

            Options.IsBloodEnabled = true;
        }

		public override void OnRoomEnd()
		{
			base.OnRoomEnd();
		}

        #endregion

        #region Listeners


        public void OnBotDie()
        {
            // The first death queues the reload, heal and melee stages, the second the grenade
            // stages, and the third the ending. Later deaths fall to default and queue nothing.
            numOfDeadBot++;

            switch (numOfDeadBot)
            {
                case 1:
                    // Case 1 appends to the current path, so any steps still pending from
                    // FirstBlood run before these.
                    Reloading();
                    SearchingHeal();//идем за аптечкой
                    Healing();
                    Melee();//bot 2 удар ножом
                    break;

                case 2:
                    SerchingGrenade();
                    ThrowGrenade();
                    break;
                case 3:
                    if (TUTORIAL_WITHOUT_PRACTICE)
                    {
                        ForceEndTutorial();
                    }
                    else
                    {
                        FreePractice();
                        EndTutorial();
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        //Private Methods

        #region Path Methods

        private void Greetings()
        {
            PLogEvent("greetings");
            PSetMessage(10, GirlPos.Right);
            PWaitForSeconds(2f);
            // The respawn runs only after the first message has been shown for 2 seconds.
            path.Add(() =>
            {
                Main.Instance.PhotonClient.LocalPlayer.DoRespawn();
            });
            PHideMessage();
            PWaitForSeconds(0.5f);
        }

        //Основы перемещения
        private void MovementBasics()
        {

            PLogEvent("move_right");
            PSetMessage(20, GirlPos.Right);//движение вправо
            PInputControl(StickerType.Moving, GuideDirectionEnum.Forward);
            // Continues only once the moving stick is pushed past 0.3; the waypoint is then shown,
            // and the step waits until the player reaches it.
            PWaitForInput(StickerType.Moving, 0.3f);
            PHideMessage();//убрать окно
            PSetWaypoint(0);
            PWaitForMove(0);//ждм когда доберется до waypoint[0]
            PInputControl(StickerType.Moving, false, GuideDirectionEnum.None);
            PWaitForSeconds(0.5f);
            PLogEvent("move_right_done");
        }

        private void ReadyForShooting()
        {
            PLogEvent("sitdown");
            PSetMessage(30, GirlPos.Right);//сесть            
            PInputControl(StickerType.Moving, GuideDirectionEnum.Down);
            PWaitForInput(StickerType.Moving, 0.85f);
            PHideMessage();
            PWaitForSeconds(0.2f);
            PSetMessage(31, GirlPos.Right);//сесть
            PWaitForSeconds(1.8f);
            PInputControl(StickerType.Moving, false, GuideDirectionEnum.None);
            PHideMessage();
            PWaitForSeconds(0.2f);
            PLogEvent("sitdown_done");
        }

        private void FirstBlood()
        {

            PLogEvent("shoot");
            PSetMessage(40, GirlPos.Left);//выстрел
            PInputControl(StickerType.Shooting, GuideDirectionEnum.Forward);
            // -1 hides every waypoint while the shooting lesson runs.
            PSetWaypoint(-1);

            #region path.Add new bot

            {
                // The bot is created when the path reaches this step, after the shooting sticker
                // is shown and before the wait for a shot.
                path.Add(() =>
                {
                    controller.AddBot();
                    var lastBot = controller.LastAdded;


                    lastBot.ManualRespawn(59, 35);
                    lastBot.Shooting = TutorialBot.ShootingAbility.AllowWithCooldown;
                    lastBot.ShootsLimit = 3;
                    lastBot.IsNotTakingDamage = true;
                    lastBot.IsAbleToMove = true;
                    lastBot.ManualMovement(61);
                });
            }
            #endregion

            PWaitForInput(StickerType.Shooting, 0.4f);//ждем пока кликнут на shooting
            PHideMessage();
        }

        private void Reloading()
        {



            PLogEvent("reloading");
            PInputControl(StickerType.Shooting, false, GuideDirectionEnum.None);
            PHideMessage();
            PWaitForSeconds(1f);
            // Shows only the reload sticker with its guide; the wait below uses the default 0.3
            // threshold.
            PInputControl(StickerType.Reload, true, GuideDirectionEnum.Reload);
            PSetMessage(50, GirlPos.Left);//перезарядка
            PWaitForInput(StickerType.Reload);
            PWaitForSeconds(1f);
            PInputControl(StickerType.Reload, false, GuideDirectionEnum.None);
            PLogEvent("reloading_done");
        }

        private void SearchingHeal()
        {

            PLogEvent("shoot_done");
            PInputControl(StickerType.Shooting, false, GuideDirectionEnum.None);
            PHideMessage();
            PWaitForSeconds(1f);
            PSetMessage(60, GirlPos.Left);//heal vistrel done
            PWaitForSeconds(3f);

            PLogEvent("move_up");
            PHideMessage();
            PWaitForSeconds(0.5f);
            // Shows the heal-pickup waypoint before the message so the player can see the target
            // while reading.
            PSetWaypoint(1);//логика поиска легкой аптечки
            PSetMessage(70, GirlPos.Right);//идем за хилкой                        
            PInputControl(StickerType.Moving, GuideDirectionEnum.ForwardUp);
            PWaitForInput(StickerType.Moving, 0.3f);
            PHideMessage();
            PWaitForMove(1);


            PHideMessage();
            PLogEvent("move_up_done");
        }

        private void Healing()
        {
            PLogEvent("heal");
            PSetWaypoint(2);

            // Guides forward to waypoint 2 and clears the moving guide once the player reaches it.
            PInputControl(StickerType.Moving, GuideDirectionEnum.Forward);
            PWaitForMove(2);
            PInputControl(StickerType.Moving, false, GuideDirectionEnum.None);

            PLogEvent("heal_done");
        }

        private void Melee()
        {
            PLogEvent("training_melee");
            PSetMessage(80, GirlPos.Left);//удар ножом       
            // Hides moving and shooting so that melee is the only active sticker during this
            // prompt.
            PInputControl(StickerType.Moving, false, GuideDirectionEnum.None);
            PInputControl(StickerType.Shooting, false, GuideDirectionEnum.None);
            PInputControl(StickerType.Melee, true, GuideDirectionEnum.Melee);
            PLogEvent("training_melee_wait");
            PWaitForInput(StickerType.Melee);

            PHideMessage();

            // Spawns the second bot only after the melee prompt has been answered. This bot does
            // not move and does not shoot.
            path.Add(() =>
            {
                controller.AddBot();
                var lastBot = controller.LastAdded;


                lastBot.ManualRespawn(23, 10);
                lastBot.Shooting = TutorialBot.ShootingAbility.Disallow;
                lastBot.ShootsLimit = 0;
                lastBot.IsNotTakingDamage = true;
                lastBot.IsAbleToMove = false;
                lastBot.ManualMovement(21);
            });
            PHideMessage();
            PWaitForSeconds(2f);
        }

        private void SerchingGrenade()
        {
            // A fresh path drops any steps from the earlier stages that are still queued when the
            // second bot dies.
            path = new ContinuesPath();
            PLogEvent("training_melee_done");
            PInputControl(StickerType.Melee, false, GuideDirectionEnum.None);
            PHideMessage();
            PWaitForSeconds(1f);


            PSetWaypoint(3);
            PLogEvent("grenade_take");
            PSetMessage(90, GirlPos.Right);//нудно взять гранату
            PInputControl(StickerType.Moving, GuideDirectionEnum.Forward);
            PWaitForInput(StickerType.Moving, 0.3f);
            PHideMessage();

            PWaitForMove(3);


            #region Add last bot // mele bot
            // Spawns the third bot after the player reaches waypoint 3, the grenade pickup.
            path.Add(new DContinueVoidAction(() =>
            {
                controller.AddBot();
                var lastBot = controller.LastAdded;


                lastBot.ManualRespawn(29, 10);
                lastBot.Shooting = TutorialBot.ShootingAbility.Allow;
                lastBot.ShootsLimit = 8;
                lastBot.IsNotTakingDamage = true;
                lastBot.IsAbleToMove = true;
                lastBot.ManualMovement(27);


            }));
            // Queued as a separate step, so it runs after the bot-adding step and acts on the bot
            // that step added.
            path.Add(
                new DContinueVoidAction(() =>
                {
                    var bot = controller.LastAdded;
                    bot.Shooting = TutorialBot.ShootingAbility.Allow;



                }));
            #endregion


            PInputControl(StickerType.Moving, false, GuideDirectionEnum.None);
            PInputControl(StickerType.Shooting, false, GuideDirectionEnum.None);
            PWaitForSeconds(2f);
            PLogEvent("grenade_take_done");
        }

        private void ThrowGrenade()
        {
            PLogEvent("grenade_show");
            PSetMessage(100, GirlPos.Left);//бросок гранаты
            PSetWaypoint(-1);
            PInputControl(StickerType.Grenade, GuideDirectionEnum.Forward);
            // A 0.01 threshold lets almost any grenade stick input advance.
            PWaitForInput(StickerType.Grenade, 0.01f);
            PLogEvent("grenade_throw");
            PHideMessage();
        }

        private void ForceEndTutorial()
        {
            // Replacing the path discards whatever remains of the grenade stage.
            path = new ContinuesPath();
            PLogEvent("grenade_throw_done");
            PInputControl(StickerType.Grenade, false, GuideDirectionEnum.None);
            PWaitForSeconds(1f);

            PSetMessage(110, GirlPos.Right);//конец обучения
            PWaitForSeconds(3f);
            PHideMessage();
            path.Add(() =>//forcibly ends the battle
            {
                // Sets the room end time to the current server time.
                Main.Instance.PhotonClient.CurrentRoom.EndTime = ServerSettings.UtcNow;
            });
        }

        private void FreePractice()
        {

            // Starts a new path, like ForceEndTutorial, before queuing practice steps.
            path = new ContinuesPath();
            //free practice
            PLogEvent("grenade_throw_done");
            PHideMessage();
            PInputControl(StickerType.Grenade, false, GuideDirectionEnum.None);
            PWaitForSeconds(1f);

            PLogEvent("training_shooting");
            PSetMessage(700, GirlPos.Right);//конец тренировки
            PInputControl(StickerType.Moving, true, GuideDirectionEnum.None);
            PInputControl(StickerType.Shooting, true, GuideDirectionEnum.None);
            PInputControl(StickerType.Melee, true, GuideDirectionEnum.None);
            PLogEvent("training_shooting_wait");




            path.Add(() =>
            {
                // Restores every waypoint flagged as a respawn point in place of the single
                // tutorial spawn, then lets the controller spawn, shoot and move bots.
                ResetSpawnWayPoints();
                controller.AllowSpawn();
                controller.AllowShoot();
                controller.AllowMove();

                controller.DoRespawn();
            });

            PWaitForSeconds(2f);
            PHideMessage();
        }

        private void EndTutorial()
        {
            path.Add(() =>//forcibly ends the battle
{
    // The room's end time is 40 seconds after this step runs.
    var secondsLeft = 40;
    Main.Instance.PhotonClient.CurrentRoom.EndTime = ServerSettings.UtcNow.AddSeconds(secondsLeft);
});
            //Add the rest of the amount of real time, when the player will be free training
        }

        //method calls helpers
        private void PInputControl(StickerType type, GuideDirectionEnum dir)
        {
            PInputControl(type, true, dir);
        }

        private void PInputControl(StickerType type, bool state, GuideDirectionEnum dir = GuideDirectionEnum.None)
        {
            // Captures the arguments now, but UpdateControls runs only when the path reaches this
            // step.
            path.Add(() => UpdateControls(type, state, dir));
        }

        private void PWaitForInput(StickerType inputType, float magnitude = 0.3f)
        {
            path.Add(() =>
            {
                // Uses a strict greater-than test on the magnitude of that sticker's input vector;
                // Vectors must hold an entry for inputType.
                if (InGameInputControl.Instance.Vectors[inputType].magnitude > magnitude)
                    return Statuses.Next;

                return Statuses.Wait;
            });
        }

        private void PWaitForSeconds(float duration)
        {
            #region Path Skip Action

            // Queued as its own step before the wait, so a press made before the wait begins
            // cannot end it.
            path.Add(() => needSkip = false);

            path.Add((p) =>
            {
                // With duration 3, a skip press lets the step pass once p.DeltaF exceeds 0.5;
                // without a press it passes at p.DeltaF 3.
                return (needSkip && p.DeltaF > 0.5f) || p.DeltaF >= duration ? Statuses.Next : Statuses.Wait;
            });

            #endregion
        }

        private void PLogEvent(string desc)
        {
            // Queued as a step, so the analytics event fires when the path reaches this point in
            // the script.
            path.Add(()=> Analytics.LogTutorial("Combat", desc));
        }

        private void PSetWaypoint(int to)
        {
            path.Add(() =>
            {
                // Hides all waypoints first, so at most one is visible at a time.
                waypoints.ToList().ForEach(o => o.gameObject.SetActive(false));

                // A negative index leaves every waypoint hidden.
                if (to >= 0)
                    waypoints[to].gameObject.SetActive(true);
            });
        }

        private void PWaitForMove(int current)
        {
            path.Add((p) =>
            {
                if (IsReachWaypoint(waypoints[current]))
                {
                    // Hides only the inner waypoint object; the WaypointInfo object shown by
                    // PSetWaypoint stays active until the next PSetWaypoint call.
                    waypoints[current].waypoint.SetActive(false);
                    return Statuses.Next;
                }
                return Statuses.Wait;
            });
        }

        private void PSetMessage(int id, GirlPos pos)
        {
            path.Add(() =>
            {

                // Hides both windows before setting the new text, then shows only the chosen side.
                Main.Instance.Data.Set(messageWindowLeft, false);
                Main.Instance.Data.Set(messageWindowRight, false);

                // For example, id 40 gives the key "tutorial_combat_40".
                Main.Instance.Data.Set(message, L._("tutorial_combat_" + id));

                switch (pos)
                {
                    case GirlPos.Left:
                        Main.Instance.Data.Set(messageWindowLeft, true);
                        break;
                    case GirlPos.Right:
                        Main.Instance.Data.Set(messageWindowRight, true);
                        break;
                    default:
                        break;
                }
            });
        }

        private void PHideMessage()
        {
            path.Add(() =>
            {
                Main.Instance.Data.Set(messageWindowLeft, false);
                Main.Instance.Data.Set(messageWindowRight, false);
            });
        }

        private void PTakeGrenade()
        {
            path.Add((p) =>
            {
                // Sets the local player's grenade count to 1 and passes on in the same tick.
                Main.Instance.PhotonClient.LocalPlayer.Grenades = 1;
                return Statuses.Next;
            });
        }

        private void UpdateControls(StickerType type, bool state, GuideDirectionEnum dir)
        {

            // The skip button is visible exactly when the updated sticker is being hidden.
            Main.Instance.Data.Set(ButtonControl.GetVisibleKey(btnSkip), !state);
            // None applies the state and guide to every sticker type.
            if (type == StickerType.None)
            {
                //update visible all
                foreach (var stickerType in Enum.GetValues(typeof(StickerType)).Cast<StickerType>())
                {
                    Main.Instance.Data.Set(StickerButtonControl.GetVisibleDataname(stickerType), state);
                    Main.Instance.Data.Set(StickerButtonControl.GetGuideDataname(stickerType), dir);
                }
            }
            else
            {
                Main.Instance.Data.Set(StickerButtonControl.GetVisibleDataname(type), state);
                Main.Instance.Data.Set(StickerButtonControl.GetGuideDataname(type), dir);
            }
        }

        private bool IsReachWaypoint(WaypointInfo info)
        {
            // Casting to Vector2 drops the waypoint's z before the distance is measured.
            var waypointPos = (Vector2)info.waypoint.transform.position;
            // While there is no client or local player, the waypoint counts as not reached, and
            // PWaitForMove keeps waiting.
            if (Main.Instance.PhotonClient == null || Main.Instance.PhotonClient.LocalPlayer == null)
                return false;

            // Reached means the local player is within 0.5 units of the waypoint.
            return Vector3.Distance(Main.Instance.PhotonClient.LocalPlayer.Position, waypointPos) < 0.5f;
        }

        #endregion

        private void SetSpawnWayPoint(int spawnWayPointId)
        {
            // Overwrites the inherited respawnPoints; if no waypoint has the id, the array is
            // empty.
            respawnPoints = LevelMapInfo.WayPoints.Where(wp => wp.Id == spawnWayPointId).Select(wp => wp.Position).ToArray();
        }

        private void ResetSpawnWayPoints()
        {
            // Restores every waypoint flagged as a respawn point.
            respawnPoints = LevelMapInfo.WayPoints.Where(wp => wp.IsRespawnPoint).Select(wp => wp.Position).ToArray();
        }
    }
}
