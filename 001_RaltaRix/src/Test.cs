/*
 * Editor context-menu check that evaluates three sample expressions and logs the results: false,
 * true and true.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
   [ContextMenu("TEST")]
   void TEST()
   {
      // The initializers index into the existing dictionaries, so health is held both as float 100
      // and as int 100.
      var evaluator = new ExpressionEvaluatorImpl
      {
         _intVars =
         {
            ["health"] = 100
         },
         _boolVars =
         {
            ["isAlive"] = true
         }
      };

      bool result1 = evaluator.EvaluateExpression("102 == 25");
      bool result2 = evaluator.EvaluateExpression("(health > 50) && isAlive");
      bool result3 = evaluator.EvaluateExpression("!(health < 50)");

      Debug.Log(result1);
      Debug.Log(result2);
      Debug.Log(result3);
   }
}
