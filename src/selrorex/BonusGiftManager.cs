/*
 * Queues bonus gift popups and shows them one at a time on the modal canvas. Show builds each gift
 * inactive and enqueues it. Update, running on the singleton, activates the head when nothing is
 * showing and Active is set, then starts a coroutine that waits out the head's open animation.
 * Once the animation ends, Update dequeues the head so the next gift can appear. The head of the
 * queue is always the gift on screen, which is why Clear puts it back.
 */
using System.Collections;
using System.Collections.Generic;
using selrorex.Utils;
using UnityEngine;

namespace selrorex
{
    public class BonusGiftManager : Singleton<BonusGiftManager>
    {
        /// <summary>
        /// When false, no new gift is started; a gift already on screen still finishes and is
        /// dequeued.
        /// </summary>
        public static bool Active = true;
        private readonly Queue<BonusGift> Queue = new Queue<BonusGift>();

        private BonusGift _gift;
        private bool _animationComplete;
        
        private void Update()
        {
            if (Queue.Count <= 0) return;
            
            if (_gift == null)
            {
                if (!Active) return;

                _gift = Queue.Peek();
                // A queued gift whose object was destroyed compares equal to null in Unity; it is
                // dropped, and the next gift is tried on the following frame.
                if (_gift == null)
                {
                    Queue.Dequeue();
                    return;
                }
                
                _gift.gameObject.SetActive(true);
                _gift.Initialization();

                StartCoroutine(EndAnimation(_gift.GetComponent<Animator>()));
            }
            else
            {
                if (!_animationComplete) return;

                // The head is the gift just shown, so removing it lets the next frame start the
                // following gift.
                Queue.Dequeue();

                _gift = null;
                _animationComplete = false;
            }
        }

        /// <summary>
        /// Empties the pending queue only. A gift already on screen is not hidden, and stays at
        /// the head until its animation ends.
        /// </summary>
        public static void Clear()
        {
            var manager = GetInstance("BonusGiftManager");
            manager.Queue.Clear();
            if (manager._gift != null)
            {
                manager.Queue.Enqueue(manager._gift);
            }
        }

        private IEnumerator EndAnimation(Animator animator)
        {
            // Completion is timed by the duration that GetAnimationTime reports for "open", not by
            // an animation event.
            yield return new WaitForSeconds(animator.GetAnimationTime("open"));
            _animationComplete = true;
        }

        /// <summary>
        /// The gift is created inactive, so only Update reveals it, in queue order. For example, an
        /// icon named X loads "Images/Icons/BonusGift/XIcon".
        /// </summary>
        public static void Show(BonusGift.Icon icon, string text)
        {
            var canvas = GameObject.FindGameObjectWithTag("ModalCanvas").transform;
            var giftObject = Instantiate(Resources.Load("BonusGift")) as GameObject;
            giftObject.transform.SetParent(canvas);
            giftObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            var gift = giftObject.GetComponent<BonusGift>();

            var assetPath = "Images/Icons/BonusGift/" + icon + "Icon";
            var sprite = Resources.Load<Sprite>(assetPath);

            gift.ChangeSprite(sprite);
            gift.ChangeText(text);
            gift.gameObject.SetActive(false);
            GetInstance("BonusGiftManager").Queue.Enqueue(gift);
        }

        public static void Show()
        {
            // Shows the last purchase as a plus sign followed by its count, for example "+5", then
            // resets the icon to None and the count to 0.
            Show(ServerInteractionScript.LastPurchaseIcon, "+" + ServerInteractionScript.LastPurchaseCount);
            ServerInteractionScript.LastPurchaseIcon = BonusGift.Icon.None;
            ServerInteractionScript.LastPurchaseCount = 0;
        }
    }
}
