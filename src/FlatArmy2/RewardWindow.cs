/*
 * Queues rewards received through an event and shows them one at a time. Each reward appears
 * either as a plain card or, for weapons, armor and premium items or when forced, as a staged,
 * skippable reveal with background and particles. Each item becomes a ContinuesPath of steps that
 * Update advances every frame; when the path runs dry, CheckForNextAction starts the next queued
 * item, taking the beauty queue first, or closes the window. Closing fades both groups out, resets
 * the widgets, clears the shared window-state flag and opens any unfinished shop purchase.
 */
namespace DalriVex.FlatArmy2
{
    using System.Collections.Generic;
    using System.Linq;
    using DalriVex.FlatArmy2.Character;
    using DalriVex.FlatArmy2.Character.Inventory;
    using DalriVex.FlatArmy2.Interface;
    using DalriVex.FlatArmy2.Stuff;
    using DalriVex.FSM;

    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Отвечает за показ наград типа "вы получили ...".
    /// </summary>
    public class RewardWindow : BaseBindableBehaviour
    {
        #region события
        /// <summary>
        /// События отвечающие за управление окном наград
        /// </summary>
        public static class Events
        {
            /// <summary>
            /// Событие отвечающее за отображение окна наград.
            /// параметры события зависят от типа контента
            /// </summary>
            public const string ShowRewardWindow = "show_reward_window";

            /// <summary>
            /// Событие отвечающее за закрытие окна наград.
            /// </summary>
            public const string CloseRewardWindow = "close_reward_window";

            /// <summary>
            /// Отправляется при закрытии окна наград
            /// </summary>
            public const string OnWindowClosedWindow = "on_closed_reward_window";
        }
        #endregion
     
        #region поля
        /// <summary>
        /// Данные обычной анимации.
        /// </summary>
        private RewardWindowInfo commonInfo;

        /// <summary>
        /// Данные красивой анимации.
        /// </summary>
        private BeautyRewardWindowInfo beautyInfo;

        /// <summary>
        /// Путь обарботки анимации
        /// </summary>
        private ContinuesPath path = new ContinuesPath();

        /// <summary>
        /// Очередь для обычной анимации.
        /// </summary>
        private Queue<IDisplayItem> commonQueue;

        /// <summary>
        /// Очередь для красивой анимации.
        /// </summary>
        private Queue<IDisplayItem> beautyQueue;

        /// <summary>
        /// Заккрыто ли окно.
        /// </summary>
        private bool closed = true;

        /// <summary>
        /// Открыто ли сейчас окно красивой анимации.
        /// </summary>
        private bool nowOpenedCoolWindow;

        /// <summary>
        /// Показывается ли анимация с предметами
        /// </summary>
        private bool currentIsBeauty;

        /// <summary>
        /// Пропустил ли игрок анимацию.
        /// </summary>
        private bool isSkiped;

        /// <summary>
        /// Канвас окна наград.
        /// </summary>
        private Canvas canvas;

        /// <summary>
        /// The wait in seconds before closing.
        /// </summary>
        private float waitSecondsToClose = 1.0f;
        #endregion

        #region методы юнити
        /// <summary>
        /// Hides the canvas and both child panels at start; both GetComponentInChildren lookups
        /// must find a component or later steps throw. path starts empty, so from the first Update
        /// on CheckForNextAction polls the queues.
        /// </summary>
        private void Start()
        {
            this.waitSecondsToClose = 1.0f;
            this.canvas = this.GetComponent<Canvas>();
            this.canvas.enabled = false;

            this.commonQueue = new Queue<IDisplayItem>();
            this.beautyQueue = new Queue<IDisplayItem>();

            this.BindEvent(Events.ShowRewardWindow, this.GetRewardsData);

            this.commonInfo = this.gameObject.GetComponentInChildren<RewardWindowInfo>();
            this.commonInfo.gameObject.SetActive(false);

            this.beautyInfo = this.gameObject.GetComponentInChildren<BeautyRewardWindowInfo>();
            this.DisableParticles();
            this.beautyInfo.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each frame this lets a tap or click skip a running beauty reveal, advances the current
        /// path and, once the path is empty, pulls the next queued item or closes the window.
        /// </summary>
        private void Update()
        {
            if (this.path != null)
            {
                // Skipping is offered only while the window is open, the current item is a beauty
                // item and it has not been skipped yet; a plain card cannot be skipped.
                if (!this.closed && this.currentIsBeauty && !this.isSkiped)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        this.SkipAnimation();
                    }
                    else if (Input.touchCount > 0)
                    {
                        // Only the first touch is checked, and only on the frame it begins.
                        if (Input.GetTouch(0).phase == TouchPhase.Began)
                        {
                            this.SkipAnimation();
                        }
                    }
                }

                // If a step throws, the path is emptied before rethrowing, so the failing step
                // does not run again next frame and the window can move on.
                try
                {
                    this.path.Update();
                }
                catch
                {
                    this.path.Clear();
                    throw;
                }
            }

            // This runs every frame; with nothing queued and the window already closed,
            // CheckForNextAction does nothing.
            if (this.path.Count == 0)
            {
                this.CheckForNextAction();
            }
        }
        #endregion
        
        #region события
        /// <summary>
        /// Закрывает окно наград
        /// </summary>
        private void OnClose()
        {
            // Ignores the call while steps remain, so the close sequence is never appended to a
            // running path.
            if (this.path.Count > 0)
            {
                return;
            }

            // The window fades out first, then the widgets are reset and the state flag cleared.
            // Only after that is an unfinished purchase opened, so the shop window appears after
            // the reward window is gone.
            this.path.Add(p => this.ChangeState(p, false));
            this.path.Add(() =>
                {
                    Main.Instance.Data.Set("reward_window_state", false);
                    this.DisableObjects();
                });

            this.path.Add(() =>
                {
                    // An unfinished_purchase entry in the model is passed to the shop item window;
                    // when none is stored, nothing opens.
                    var shopElement = Main.Instance.Data.Get<ShopListItem>("unfinished_purchase", null);
                    if (shopElement != null)
                    {
                        Main.Send("open_shop_item_window", this, shopElement);
                    }
                });
        }
        #endregion

        /// <summary>
        /// Устанавливает текстуры наград
        /// </summary>
        /// <param name="args">
        /// The args.
        /// </param>
        private void GetRewardsData(ZEventArgs args)
        {
            // The first argument may be one IDisplayItem or any enumerable of them; anything else
            // adds nothing. An optional second argument is either a bool that forces every item
            // into the beauty queue, or a float that becomes the pause before an item closes.
            List<IDisplayItem> contents = new List<IDisplayItem>();

            var received = args.Args[0];
            if (received is IDisplayItem)
            {
                contents.Add(received as IDisplayItem);
            }

            if (received is IEnumerable<IDisplayItem>)
            {
                contents.AddRange(received as IEnumerable<IDisplayItem>);
            }

            bool forceBeauty = false;

            if (args.Args.Length > 1 && args.Args[1] is bool)
            {
                forceBeauty = (bool)args.Args[1];
            }

            // The float stays in the field, so it also applies to items shown later; otherwise
            // only Start and the field initializer set it. VideoAdsButton passes 3.0f here for a 3
            // s pause.
            if (args.Args.Length > 1 && args.Args[1] is float)
            {
                this.waitSecondsToClose = (float)args.Args[1];
            }

            // Beauty and plain items go to separate queues, so their relative order is lost: a
            // beauty item is shown before any plain item still waiting.
            foreach (var displayItem in contents)
            {
                if (this.IsBeautyItem(displayItem) || forceBeauty)
                {
                    
                    this.beautyQueue.Enqueue(displayItem);
                }
                else
                {
                    this.commonQueue.Enqueue(displayItem);
                }
            }
        }

        /// <summary>
        /// Запускает анимацию показа награды
        /// </summary>
        /// <param name="content">
        /// The content.
        /// </param>
        /// <param name="isBeauty">
        /// The is beauty.
        /// </param>
        private void StartItemAnimation(IDisplayItem content, bool isBeauty)
        {
            // Replaces the current path with a fresh sequence for one item. The steps show the
            // canvas and fill the panel, then fade in. Beauty items then grow the background, wait
            // 0.1 s and reveal the content. Last come the waitSecondsToClose pause and turning the
            // particles off.
            this.path = new ContinuesPath();

            // Включить и включить компонент canvas
            this.path.Add(() =>
                {
                    // isSkiped is reset here, so a skip from the previous item does not carry
                    // over.
                    this.canvas.enabled = true;
                    this.isSkiped = false;

                    this.currentIsBeauty = isBeauty;
                    if (isBeauty)
                    {
                        this.commonInfo.gameObject.SetActive(false);

                        // выводим информацию о предмете
                        this.SetupBeautyWindow(content);
                    }
                    else
                    {
                        this.beautyInfo.gameObject.SetActive(false);

                        // выводим информацию о предмете
                        this.SetupCommonWindow(content);
                    }

                    // Publishes that the window is showing under the Fields.RewardWindowState key;
                    // OnClose sets it back to false.
                    Main.Instance.Data.Set("reward_window_state", true);
                });
                
            // Анимация появления контента
            this.path.Add(p =>
                {
                    // When a beauty panel is still open from the previous item, the group is
                    // switched on at once and the fade is skipped, so back-to-back beauty items do
                    // not fade again.
                    if (this.nowOpenedCoolWindow)
                    {
                        this.beautyInfo.group.ChangeState(true);
                        return Statuses.Next;
                    }

                    return this.ChangeState(p, true);
                });

            if (isBeauty)
            {
                // This runs while the path is being built, before any step. The first step's
                // SetBeautyContentAlpha(0) keeps these RGB values and zeroes only the alpha, and
                // the reveal brings the alpha back.
                var item = content as IColorIcon;
                if (item != null)
                {
                    this.beautyInfo.itemInfo.Icon.color = item.Color;
                }
                else
                {
                    this.beautyInfo.itemInfo.Icon.color = Color.white;
                }

                // This is set only after the fade-in step, so the fade above still runs for the
                // first beauty item in a row.
                this.path.Add(() => this.nowOpenedCoolWindow = isBeauty);

                // фон
                this.path.Add(p => this.BackgroundShift(p));
                this.path.Add(p => this.Wait(p, 0.1f));
                this.path.Add(p => this.ShowBeautyContent(p));
            }

            // приостановка
            this.path.Add(p => this.Wait(p, this.waitSecondsToClose));

            this.path.Add(() =>
                {
                    this.DisableParticles();
                });
        }

        /// <summary>
        /// The disable particles.
        /// </summary>
        private void DisableParticles()
        {
            // Turns off every rarity effect; SetupBeautyWindow lights one from this same list.
            this.beautyInfo.effects.ForEach(o => o.SetActive(false));
        }

        /// <summary>
        /// Проверяет нужно ли включить следующую анимацию
        /// </summary>
        private void CheckForNextAction()
        {
            // Beauty items take priority. Example: with plain A and beauty B queued, B plays first
            // and A follows. closed is cleared whenever an item starts, so the close branch runs
            // only once after the queues drain.
            if (this.beautyQueue.Count > 0)
            {
                this.closed = false;
                this.StartItemAnimation(this.beautyQueue.Dequeue(), true);
            }
            else if (this.commonQueue.Count > 0)
            {
                this.closed = false;
                // A plain card ends any run of beauty items, so the next beauty item fades in
                // again.
                this.nowOpenedCoolWindow = false;
                this.StartItemAnimation(this.commonQueue.Dequeue(), false);
            }
            else if (!this.closed)
            {
                // Очереди пустые, можно закрыть окно
                this.closed = true;
                this.OnClose();
            }
        }

        /// <summary>
        /// Показывает красивую анимацию наград
        /// </summary>
        /// <param name="current">
        /// The current.
        /// </param>
        private void SetupBeautyWindow(IDisplayItem current)
        {
            // The content starts invisible and the separators are reset (background 0, item spacer
            // at full height), so BackgroundShift and ShowBeautyContent animate from a known
            // state.
            SoundManager.PlayUISoundByName("big_reward", 1f);

            this.SetBeautyContentAlpha(0);
            this.beautyInfo.gameObject.SetActive(true);
            
            // The group is switched off only when no beauty panel is already open; otherwise it
            // stays on from the previous item.
            if (!this.nowOpenedCoolWindow)
            {
                this.beautyInfo.group.ChangeState(false);
            }

            this.beautyInfo.itemInfo.Icon.sprite = current.Icon;

            this.beautyInfo.BackgroundSeparator.preferredHeight = 0;
            this.beautyInfo.ItemSeparator.preferredHeight = this.beautyInfo.ItemSeparatorHeight;

            // инфа о предмете
            this.beautyInfo.Name.text = current.DisplayName;

            // параметры 
            var effectCurrent = this.beautyInfo.effects.ElementAtOrDefault((int)current.Rarity);
            // Rarity is used as an index into effects, and an out-of-range value falls back to the
            // first effect. Example: with three effects and rarity 5, ElementAtOrDefault returns
            // null and effects.First() is lit. First throws if effects is empty.
            if (effectCurrent == null)
            {
                effectCurrent = this.beautyInfo.effects.First();
            }

            // включить еффект
            effectCurrent.SetActive(true);
        }

        /// <summary>
        /// Показывает обычную анимацию
        /// </summary>
        /// <param name="current">
        /// The current.
        /// </param>
        private void SetupCommonWindow(IDisplayItem current)
        {
            // Currency items show their amount and always show the text brick. Other items show
            // their display name, and the brick is hidden when the name is null or empty.
            SoundManager.PlayUISoundByName("reward", 1f);
            this.commonInfo.gameObject.SetActive(true);
            this.commonInfo.group.ChangeState(false);

            var currencyItem = current as CurrencyItem;
            if (currencyItem != null)
            {
                this.commonInfo.Text.text = currencyItem.Amount.ToString();
                this.commonInfo.itemInfo.Icon.sprite = currencyItem.Icon;
                this.commonInfo.TextBrick.SetActive(true);
            }
            else
            {
                // IColorIcon items are tinted with their own color; any other item is reset to
                // white, so a tint from an earlier item does not remain.
                this.commonInfo.itemInfo.Icon.sprite = current.Icon;
                var item = current as IColorIcon;
                if (item != null)
                {
                    this.commonInfo.itemInfo.Icon.color = item.Color;
                }
                else
                {
                    this.commonInfo.itemInfo.Icon.color = Color.white;
                }


                this.commonInfo.TextBrick.SetActive(!string.IsNullOrEmpty(current.DisplayName));
                this.commonInfo.Text.text = current.DisplayName;
            }
        }

        /// <summary>
        /// Отключает виджеты после закрытия
        /// </summary>
        private void DisableObjects()
        {
            // Returns every widget to its starting state: both panels off with their groups
            // switched off, separators reset, content transparent and canvas hidden. It also
            // clears nowOpenedCoolWindow so the next beauty item fades in, then sends
            // on_closed_reward_window.
            this.beautyInfo.gameObject.SetActive(false);
            this.beautyInfo.group.ChangeState(false);
            this.beautyInfo.BackgroundSeparator.preferredHeight = 0;
            this.beautyInfo.ItemSeparator.preferredHeight = this.beautyInfo.ItemSeparatorHeight;

            this.SetBeautyContentAlpha(0);

            this.commonInfo.gameObject.SetActive(false);
            this.commonInfo.group.ChangeState(false);

            this.canvas.enabled = false;
            this.nowOpenedCoolWindow = false;
            Main.Send("on_closed_reward_window", this);
        }

        #region Animation

        /// <summary>
        /// Скрывает/показывает элементы интерфейса
        /// </summary>
        /// <param name="p">
        /// The Path.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// The <see cref="Statuses"/>.
        /// </returns>
        private Statuses ChangeState(ContinuesPath p, bool state)
        {
            // Fades both groups together over 0.2 s, using DeltaF as progress, and hiding runs the
            // ratio backwards. Example: DeltaF 0.1 gives dt 0.5, so alpha is 0.5 either way; from
            // DeltaF 0.2 on, alpha is 1 when showing and 0 when hiding.
            var duration = 0.2f;
            float dt = Mathf.Clamp01(p.DeltaF / duration);
            if (!state)
            {
                dt = 1 - dt;
            }

            this.beautyInfo.group.alpha = dt;
            this.commonInfo.group.alpha = dt;

            // Returns Wait until the duration is reached; interactability changes only on the
            // final frame.
            if (p.DeltaF < duration)
            {
                return Statuses.Wait;
            }
            else
            {
                this.beautyInfo.group.interactable = state;
                this.commonInfo.group.interactable = state;
                // Raycast blocking is switched on when showing; when hiding, it is left as it is.
                if (state)
                {
                    this.beautyInfo.group.blocksRaycasts = true;
                    this.commonInfo.group.blocksRaycasts = true;
                }

                return Statuses.Next;
            }
        }

        /// <summary>
        /// Анимация появление фона красивой анимации
        /// </summary>
        /// <param name="p">
        /// The Path.
        /// </param>
        /// <returns>
        /// The <see cref="Statuses"/>.
        /// </returns>
        private Statuses BackgroundShift(ContinuesPath p)
        {
            // Grows the background spacer from 0 to BackgroundSeparatorHeight over 0.4 s with a
            // quartic ease-out; the clamp keeps the final frame at full height even when DeltaF
            // overshoots.
            var duration = 0.4f;
            var dt = Mathf.Clamp01(p.DeltaF / duration);
            var easeDT = Easings.QuarticEaseOut(dt);
            var height = Mathf.Lerp(0f, this.beautyInfo.BackgroundSeparatorHeight, easeDT);
            this.beautyInfo.BackgroundSeparator.preferredHeight = height;

            if (p.DeltaF < duration)
            {
                return Statuses.Wait;
            }

            return Statuses.Next;
        }

        /// <summary>
        /// Приостановка выполнения анимации
        /// </summary>
        /// <param name="p">
        /// The Path.
        /// </param>
        /// <param name="duration">
        /// The wait duration seconds.
        /// </param>
        /// <returns>
        /// The <see cref="Statuses"/>.
        /// </returns>
        private Statuses Wait(ContinuesPath p, float duration)
        {
            // Holds the path on this step until DeltaF reaches the duration; SkipAnimation uses it
            // for its 1 s wait.
            return p.DeltaF < duration ? Statuses.Wait : Statuses.Next;
        }

        /// <summary>
        /// Показывает контент
        /// </summary>
        /// <param name="p">
        /// The Path.
        /// </param>
        /// <returns>
        /// The <see cref="Statuses"/>.
        /// </returns>
        private Statuses ShowBeautyContent(ContinuesPath p)
        {
            // Over 0.4 s the item spacer shrinks from ItemSeparatorHeight to 0 while text and icon
            // fade in, both driven by the same eased value, so the step ends with the spacer at 0
            // and alpha at 1.
            var duration = 0.4f;
            var dt = Mathf.Clamp01(p.DeltaF / duration);
            var easeDt = Easings.QuarticEaseOut(dt);
            this.beautyInfo.ItemSeparator.preferredHeight = Mathf.Lerp(this.beautyInfo.ItemSeparatorHeight, 0, easeDt);

            this.SetBeautyContentAlpha(easeDt);

            if (p.DeltaF < duration)
            {
                return Statuses.Wait;
            }

            return Statuses.Next;
        }

        /// <summary>
        /// устанавливает видимость контента
        /// </summary>
        /// <param name="alpha">
        /// The alpha.
        /// </param>
        private void SetBeautyContentAlpha(float alpha)
        {
            // Changes only the icon's alpha and keeps the tint set earlier.
            this.beautyInfo.TextGroup.alpha = alpha;
            var color = this.beautyInfo.itemInfo.Icon.color;
            color.a = alpha;
            this.beautyInfo.itemInfo.Icon.color = color;
        }

        /// <summary>
        /// The is beauty item.
        /// </summary>
        /// <param name="content">
        /// The content.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool IsBeautyItem(IDisplayItem content)
        {
            // Weapons, armor, stuff weapons, stuff armor and premium custom items get the beauty
            // reveal; every other item uses the plain card unless beauty is forced.
            return content is WeaponItem || content is ArmorItem || content is StuffWeapon || content is StuffArmor || content is PremiumCustom;
        }

        /// <summary>
        /// Пропускает анимацию
        /// </summary>
        private void SkipAnimation()
        {
            // Jumps to the finished look: particles off, group on, background at full height, item
            // spacer 0 and content opaque. The remaining steps, including the waitSecondsToClose
            // pause, are replaced by one 1 s wait, after which the next item or the close sequence
            // starts.
            this.isSkiped = true;
            this.DisableParticles();
            this.beautyInfo.group.ChangeState(true);
            this.beautyInfo.BackgroundSeparator.preferredHeight = this.beautyInfo.BackgroundSeparatorHeight;
            this.beautyInfo.ItemSeparator.preferredHeight = 0;
            this.SetBeautyContentAlpha(1);

            this.path.Clear();
            this.path.Add(p => this.Wait(p, 1));
        }
        #endregion
        
        /// <summary>
        /// Статусы отображения / сведения окна наград
        /// </summary>
        public static class Fields
        {
            /// <summary>
            /// Текущее состояние окна наград
            /// </summary>
            public const string RewardWindowState = "reward_window_state";
        }
    }
}
