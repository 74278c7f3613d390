 /*
  * Placeholder that Awake replaces with the ramp prefab for its type. The new ramp copies its
  * position, rotation, scale and parent, and its push is multiplied by power. The placeholder then
  * destroys itself.
  */
 using UnityEngine;
 
 public class RampSpawner : MonoBehaviour
 {
   public enum Type
   {
     Small, Big, Long
   }
 
   public Type type;    
   
   public float power = 1f;
   
   void Awake()
   {
     JumpRamp prefab = null;
 
     switch (type)
     {
       case Type.Small:
         prefab = The.resources.prefabs.smallRamp;
         break;
 
       case Type.Big:
         prefab = The.resources.prefabs.bigRamp;
         break;
 
       case Type.Long:
         // Long has no prefab, so this placeholder is simply destroyed and no ramp appears.
         break;
     }
 
     if (prefab != null)
     {
       var newRamp = Instantiate(prefab,
         transform.position, transform.rotation);
 
       newRamp.pushMultiplier *= power;
 
       // The ramp is turned off while its scale and parent are set. Turning it back on makes its
       // OnEnable run with the final setup.
       newRamp.gameObject.SetActive(false);
       newRamp.transform.localScale = transform.localScale;
       newRamp.transform.SetParent(transform.parent);
       newRamp.gameObject.SetActive(true);
     }
 
     Destroy(gameObject);
   }
 }
