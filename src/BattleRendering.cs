/*
 * Holds scene-wide rendering helpers reached through the static Instance. It animates global
 * shader floats frame by frame in a coroutine, tweens material floats and colours through the Go
 * tween system, and flashes a hero's glow. Awake registers the instance and sets
 * _GlobalLightIntensity to 1, giving ChangeGlobalShaderValue a known starting value for that
 * property.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleRendering : MonoBehaviour
{
    public static BattleRendering Instance;

    public Material grayscaleMaterial;
    public List<SpriteRenderer> EnvRenderers;
    public List<SpriteRenderer> AllyRenderers;
    public List<SpriteRenderer> EnemyRenderers;
    public List<GameObject> ScreenFXPool;

    void Awake()
    {
        Instance = this;
        Shader.SetGlobalFloat("_GlobalLightIntensity", 1);
    }

    public static Material CreateMaterialInstance(Material mat)
    {
        // Returns a copy, so changes made to it leave the source material and its other users
        // untouched.
        return new Material(mat);
    }

    public IEnumerator ChangeGlobalShaderValue(string propertyName, float targetValue, float Speed, float Delay = 0)
    {
        if (Delay > 0)
            yield return new WaitForSeconds(Delay);

        float Timer = 0;
        float StartValue = Shader.GetGlobalFloat(propertyName);
        float Difference = targetValue - StartValue;

        // Each frame adds Difference·deltaTime·Speed, so the run takes about 1/Speed seconds
        // whatever the distance; from 1 to 0 at Speed 2 it takes about half a second. The loop
        // stops on the first frame the value reaches or passes targetValue and keeps that last
        // value. A zero Difference takes the else branch and ends at once.
        if (Difference > 0)
        {
            while (StartValue < targetValue)
            {
                StartValue += Difference * Time.deltaTime * Speed;
                Shader.SetGlobalFloat(propertyName, StartValue);
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            while (StartValue > targetValue)
            {
                StartValue += Difference * Time.deltaTime * Speed;
                Shader.SetGlobalFloat(propertyName, StartValue);
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public static void ChangeMaterialProperty(Material material, string propertyName, float targetValue, GoEaseType AnimType, float Duration)
    {
        MaterialFloatTweenProperty prop = new MaterialFloatTweenProperty(targetValue, propertyName, false);
        GoTweenConfig config = new GoTweenConfig();
        config.addTweenProperty(prop);
        config.setEaseType(AnimType);
        GoTween tween = new GoTween(material, Duration, config);
        Go.addTween(tween);
    }

    public static void ChangeMaterialProperty(Material material, string propertyName, Color targetValue, GoEaseType AnimType, float Duration)
    {
        MaterialColorTweenProperty prop = new MaterialColorTweenProperty(targetValue, propertyName, false);
        GoTweenConfig config = new GoTweenConfig();
        config.addTweenProperty(prop);
        config.setEaseType(AnimType);
        GoTween tween = new GoTween(material, Duration, config);
        Go.addTween(tween);
    }

    public static void SetMaterialColor(Material material, string PropertyName, Color color)
    {
        material.SetColor(PropertyName, color);
    }

    public void GlowEffect(HeroAI hero, Color color, float Duration)
    {
        // When the hero has split parts, only their materials flash and thisMesh is left alone.
        // Each glow starts at 1 in the given colour and eases to 0 over Duration.
        if (hero.splitParts.Count > 0)
        {
            for (int i = 0; i < hero.splitParts.Count; i++)
            {
                hero.splitParts[i].mesh.material.SetColor("_Black", color);
                hero.splitParts[i].mesh.material.SetFloat("_GlowIntensity", 1f);

                ChangeMaterialProperty(hero.splitParts[i].mesh.material, "_GlowIntensity", 0, GoEaseType.SineInOut, Duration);
            }

        }
        else
        {
            hero.thisMesh.material.SetColor("_Black", color);
            hero.thisMesh.material.SetFloat("_GlowIntensity", 1f);
            ChangeMaterialProperty(hero.thisMesh.material, "_GlowIntensity", 0, GoEaseType.SineInOut, Duration);
        }
    }
}
