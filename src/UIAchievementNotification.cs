/*
 * Shows unlocked-achievement banners one at a time. Add queues a type, ignoring NONE. Once a
 * second, CheckNotification dequeues the next entry, but only while no banner is animating, then
 * sets the image and text and starts a three-stage iTween sequence. The banner slides from
 * startPos to targetPos over 2 s, runs a 2 s MoveTo given only a time, and then slides back out.
 * The final stage clears inProgress so the next entry can show. Only the first instance is kept;
 * later ones destroy their GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class UIAchievementNotification : MonoBehaviour
{
    public static UIAchievementNotification instance;

    public Image image;
    public Text description;

    private Vector2 startPos = new Vector2(-1000f, -400f);
    private Vector2 targetPos = new Vector2(0, -400f);

    Queue<AchievementManager.Type> queue;
    RectTransform notificationTransform;

    bool inProgress;

    void Awake()
    {
        if(instance==null)
        {
            instance = this;
            queue = new Queue<AchievementManager.Type>();
            notificationTransform = GetComponent<RectTransform>();
            inProgress = false;
            // Only the surviving instance creates the queue and starts polling.
            InvokeRepeating("CheckNotification",0f,1f);
        }
        else if(instance!=this)
        {
            Destroy(this.gameObject);
        }
    }
    void OnDestroy()
    {
        CancelInvoke();
    }

    public void Add(AchievementManager.Type type)
    {
        if (type != AchievementManager.Type.NONE)
        {
            queue.Enqueue(type);
        }
    }

    void ShowNotification(AchievementManager.Type type)
    {
        image.sprite = ProfilesManager.achievements.GetImage(type); 
        description.text = GameManager.GM.language.GetLockit("#achiev_unlocked", ProfilesManager.achievements.GetName(type));
        OnAnimationStart();
    }

    void OnAnimationStart()
    {
        // ValueTo starts from the current anchoredPosition and passes each interpolated Vector2 to
        // OnAnimationUpdate, which applies it to the banner.
        Hashtable ht=iTween.Hash("from", notificationTransform.anchoredPosition, "to", targetPos, "time", 2f, "onupdate", "OnAnimationUpdate", "oncomplete", "OnAnimationStep");
        iTween.ValueTo(this.gameObject, ht);
    }

    void OnAnimationStep()
    {
        Hashtable ht=iTween.Hash("time",2f, "oncomplete","OnAnimationStep2");
        iTween.MoveTo(this.gameObject, ht);
    }

    void OnAnimationStep2()
    {
        Hashtable ht = iTween.Hash("from", notificationTransform.anchoredPosition, "to", startPos, "time", 2f, "onupdate", "OnAnimationUpdate", "oncomplete", "OnAnimationComplete");
        iTween.ValueTo(this.gameObject, ht);
    }

    void OnAnimationComplete()
    {
        // Until this runs, CheckNotification starts no new banner.
        this.inProgress = false;
    }

    void OnAnimationUpdate(Vector2 position)
    {
        notificationTransform.anchoredPosition = position;
    }

    void CheckNotification()
    {
        if(!this.inProgress)
        {
            if(queue!=null && queue.Count > 0)
            {
                this.inProgress = true;
                AchievementManager.Type type = queue.Dequeue();
                ShowNotification(type);
            }
        }
    }
}
