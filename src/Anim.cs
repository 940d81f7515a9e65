using System;
using UnityEngine;

public enum Anims { Walk, Attack, ShortAttack, FirstAttack, Defense, Death, Heal, Dance, DistanceAttack }

// The animations of a character's model. Each plays the model's clip of the same name (or lasts
// DEFAULT_LENGTH without one) and raises its events on timers from that length: an attack its half
// (the blow) and its end, a defense and a distance attack their end. Death drops pending events.
public class Anim : MonoBehaviour
{
    public delegate void EventHandler(object sender, EventArgs e);

    public event EventHandler HalfAttackPlayed;
    public event EventHandler AttackPlayed;
    public event EventHandler DefensePlayed;
    public event EventHandler DistanceAttackPlayed;

    const float DEFAULT_LENGTH = 0.5f;

    public Animator Animator { get; private set; }

    private Animation mAnimation;
    protected bool mDistanceAttack;

    protected virtual void Awake()
    {
        Animator = GetComponent<Animator>();
        mAnimation = GetComponent<Animation>();
    }

    public virtual void Play(Anims anim)
    {
        float length = PlayClip(anim.ToString());
        switch (anim)
        {
            case Anims.Attack:
            case Anims.ShortAttack:
            case Anims.FirstAttack:
                Invoke("RaiseHalfAttack", length / 2f);
                Invoke("RaiseAttack", length);
                break;
            case Anims.Defense:
                Invoke("RaiseDefense", length);
                break;
            case Anims.DistanceAttack:
                mDistanceAttack = true;
                Invoke("RaiseDistanceAttack", length);
                break;
            case Anims.Death:
                CancelAttack();
                CancelInvoke("RaiseDefense");
                break;
        }
    }

    public void CancelAttack()
    {
        CancelInvoke("RaiseHalfAttack");
        CancelInvoke("RaiseAttack");
        CancelInvoke("RaiseDistanceAttack");
        mDistanceAttack = false;
    }

    // Plays the model's clip of that name and gives its length.
    protected virtual float PlayClip(string clipName)
    {
        if (mAnimation == null || mAnimation[clipName] == null)
        {
            return DEFAULT_LENGTH;
        }
        mAnimation.Play(clipName);
        return mAnimation[clipName].length;
    }

    private void RaiseHalfAttack()
    {
        Raise(HalfAttackPlayed);
    }

    private void RaiseAttack()
    {
        Raise(AttackPlayed);
    }

    private void RaiseDefense()
    {
        Raise(DefensePlayed);
    }

    private void RaiseDistanceAttack()
    {
        mDistanceAttack = false;
        Raise(DistanceAttackPlayed);
    }

    private void Raise(EventHandler handler)
    {
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }
}
