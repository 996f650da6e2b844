using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps every spawned effect until ClearAll; entries whose objects were destroyed elsewhere stay
/// in the list as nulls.
/// </summary>
public static class HF_Particles
{
    //Список активных частиц
    public static List<GameObject> Particles = new List<GameObject>();
    //Метод для создания эмиттера в игре
    //particleName - это имя префаба, который потребуется положить в папку Resources/FX
    //parent - трансформ для проигрывания эффекта
    //useTransformAsParent - если true, эффект будет создаваться с родителем - parent, если false, то эффект будет создаваться на позиции parent.position
    public static GameObject Spawn(string particleName, Transform parent = null, bool useTransformAsParent = true)
    {
        //Загружаем эффект из Resources
        GameObject effect = Resources.Load("FX/" + particleName, typeof(GameObject)) as GameObject;
        //Проверяем эффект на наличие
        if (effect != null)
        {
            //Инсантируем эффект
            GameObject theFX = (GameObject)GameObject.Instantiate(effect);
            //Добавляем эффект в список активных
            if (Particles == null)
                Particles = new List<GameObject>();
            Particles.Add(theFX);
            //Если есть родитель, то привязываем его к эффекту
            if (parent != null)
            {
                //Если useTransformAsParent, то родителем эффекта будет параметр parent
                if (useTransformAsParent)
                {
                    theFX.transform.parent = parent.transform;
                    // Parenting first, then zeroing the local position, places the effect exactly
                    // on the parent's origin.
                    theFX.transform.localPosition = Vector3.zero;
                }
                //Иначе - эффект проигрывается на позиции объекта parent
                else
                {
                    // Not parented: the effect stays at the spawn point when parent moves.
                    theFX.transform.position = parent.transform.position;
                }
                //В любом случае сбрасываем скейл эффекта
                theFX.transform.localScale = Vector3.one;


            }
            return theFX;
        }
        else
        {
            Debug.LogError("'Resources/FX/" + particleName + "' particle doesn't found.");
        }
        // Callers get null when the prefab is missing.
        return null;
    }

    //Останавливаем все эмиттеры
    public static void ClearAll()
    {
        if (Particles != null && Particles.Count > 0)
        {
            for (int i = 0; i < Particles.Count; i++)
            {
                if (Particles[i] != null)
                {
                    GameObject obj = Particles[i];
                    // true includes inactive children, so hidden renderers are switched off too.
                    Renderer[] rens = obj.GetComponentsInChildren<Renderer>(true);
                    foreach (Renderer ren in rens)
                    {
                        ren.enabled = false;
                    }
                    // DestroyImmediate removes the object now instead of at frame end.
                    GameObject.DestroyImmediate(obj);
                }
            }
            // Cleared after the loop so indices stay valid while iterating.
            Particles.Clear();
        }
    }
}
