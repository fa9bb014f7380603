/*
 * Draws a line as a particle trail whose length comes from particle lifetime. Birth grows the
 * lifetime over a 0.3 s tween, Update then keeps lifetime equal to LineLength, and every third
 * frame the particles are turned to match the object's z angle. Death shrinks the live particles
 * over 0.3 s, then DeSpwan restores the start size and clears the birth flag so a reused instance
 * starts clean.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class EffectLine : EffectBase
{
    public float LineLength = 5f;
    public ParticleSystem LineParticle;
    public Vector3 OriParticleSize = new Vector3(0.2f, 0.1f, 1);
    Vector3 lineParticleRotation = Vector3.zero;
    public Vector3 TempSize;
    /// <summary>
    /// Rotation pass runs only on frames whose count is a multiple of this; zero would make the
    /// modulo throw.
    /// </summary>
    int updateParticlesRate = 3;
    private float birthAnimationTimer;
    /// <summary>
    /// While true, Update leaves startLifetime to the birth tween.
    /// </summary>
    private bool isBirthAnimation = false;
    private float deathAnimationTimer;

    #region Overrider
    public override void Awake()
    {
        LineParticle = base.GetComponentInChildren<ParticleSystem>();
        TempSize = OriParticleSize;
        var mainModule = LineParticle.main;
        mainModule.startSizeX = OriParticleSize.x;
        mainModule.startSizeY = OriParticleSize.y;
        mainModule.startSizeZ = OriParticleSize.z;
    }
    public override void DeSpwan()
    {
        base.DeSpwan();
        isBirthAnimation = false;
        var mainModule = LineParticle.main;
        mainModule.startSizeX = OriParticleSize.x;
        mainModule.startSizeY = OriParticleSize.y;
        mainModule.startSizeZ = OriParticleSize.z;
    }
    public override void Birth()
    {
        base.Birth();
        this.DoBirthAnimation();
    }
    public override IEnumerator OnBirth()
    {
        yield break;
    }
    public override void Death()
    {
        this.DoDeathAnimation();
    }
    public override void Update()
    {
        base.Update();

        if (!isBirthAnimation)
        {
            // Lifetime stands for length, so a changed LineLength is applied here; Stop then Play
            // restarts emission with the new lifetime.
            if (LineLength != LineParticle.main.startLifetimeMultiplier)
            {
                var mainModule = LineParticle.main;
                mainModule.startLifetime = LineLength;
                LineParticle.Stop();
                LineParticle.Play();
            }
        }
        
        this.UpdateParticlesRotation();
    }
    #endregion

    #region Animate
    void DoBirthAnimation()
    {
        isBirthAnimation = true;
        var mainModule = LineParticle.main;
        // TempSize starts equal to OriParticleSize in Awake.
        mainModule.startSizeX = TempSize.x;
        mainModule.startSizeY = TempSize.y;
        mainModule.startSizeZ = TempSize.z;

        birthAnimationTimer = 0f;
        DOTween.To(()=> birthAnimationTimer, x=> birthAnimationTimer = x, 1, 0.3f).OnUpdate(() => 
        {
            var mainModule2 = LineParticle.main;
            // Lifetime grows with the tween, e.g. LineLength 5 at timer 0.5 gives 2.5.
            mainModule2.startLifetime = LineLength * birthAnimationTimer;

            // Fast-forwards the system by the timer value so the trail visibly grows each tween
            // step instead of waiting in real time.
            LineParticle.Simulate(birthAnimationTimer);

        }).OnComplete(()=> {
            isBirthAnimation = false;
            LineParticle.Play();
        });
    }

    void DoDeathAnimation()
    {
        deathAnimationTimer = 0;
        // Paused so no new particles spawn while existing ones shrink.
        LineParticle.Pause();
        DOTween.To(() => deathAnimationTimer, x => deathAnimationTimer = x, 1, 0.3f).OnUpdate(() =>
        {
            UpdateParticlesDeathAnimation(deathAnimationTimer);

        }).OnComplete(() => {
            LineParticle.Play();
            // DeSpwan runs only after the shrink tween completes.
            this.DeSpwan();
        });
    }

    void UpdateParticlesDeathAnimation(float animationPercent)
    {
        int particlesAlive = LineParticle.particleCount;
        ParticleSystem.Particle[] particlesArray = new ParticleSystem.Particle[particlesAlive];
        // GetParticles returns how many were copied, which bounds the loop and SetParticles.
        particlesAlive = LineParticle.GetParticles(particlesArray);

        for (int i = 0; i < particlesAlive; i++)
        {
            // Size falls linearly: at 0.25 with multiplier 0.2 each particle becomes 0.15.
            particlesArray[i].startSize = (1 - animationPercent) * LineParticle.main.startSizeMultiplier;
        }

        LineParticle.SetParticles(particlesArray, particlesAlive);
    }

    void UpdateParticlesRotation()
    {
        if (Time.frameCount % updateParticlesRate != 0)
        {
            return;
        }
        // Particle rotation is in degrees: z angle 30 gives -120.
        lineParticleRotation = new Vector3(0, 0, -this.transform.localEulerAngles.z - 90);

        int particlesAlive = LineParticle.particleCount;
        ParticleSystem.Particle[] particlesArray = new ParticleSystem.Particle[particlesAlive];
        particlesAlive = LineParticle.GetParticles(particlesArray);

        for (int i = 0; i < particlesAlive; i++)
        {
            particlesArray[i].rotation = lineParticleRotation.z;
        }

        LineParticle.SetParticles(particlesArray, particlesAlive);

        // startRotationZ takes radians, so -120 becomes about -2.094 for newly emitted particles.
        lineParticleRotation.z = lineParticleRotation.z * Mathf.Deg2Rad;
        var mainModule = LineParticle.main;
        mainModule.startRotationZ = lineParticleRotation.z;
    }
    #endregion
}
