/*
 * Backs the evaluator with three public name-to-value dictionaries and runs the whole pipeline for
 * a source string. The text is tokenized into a reused token list, parsed into a reused node list,
 * and evaluated from the root index the parser returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExpressionEvaluatorImpl : ExpressionEvaluator
{
   public Dictionary<string, bool> _boolVars = new Dictionary<string, bool>();
   public Dictionary<string, float> _floatVars = new Dictionary<string, float>();
   public Dictionary<string, int> _intVars = new Dictionary<string, int>();
   /// <summary>
   /// Reused on every EvaluateExpression call. The tokenizer and parser constructors clear them, so
   /// each call overwrites the tokens and nodes of the previous one.
   /// </summary>
   List<Token> _tokenBuffer = new List<Token>();
   List<AstNode> _nodeBuffer = new List<AstNode>();

   public ExpressionEvaluatorImpl()
   {
      _floatVars["health"] = 100f;
      _boolVars["isAlive"] = true;
   }

   public override bool TryGetBool(string name, out bool value)
   {
      return _boolVars.TryGetValue(name, out value);
   }

   public override bool TryGetFloat(string name, out float value)
   {
      return _floatVars.TryGetValue(name, out value);
   }

   public override bool TryGetInt(string name, out int value)
   {
      return _intVars.TryGetValue(name, out value);
   }

   public bool EvaluateExpression(string expression)
   {
      var tokenizer = new ExpressionTokenizer(expression, _tokenBuffer);
      tokenizer.Tokenize();

      var parser = new ExpressionParser(_tokenBuffer, _nodeBuffer);
      var rootIndex = parser.Parse();

      return Evaluate(_nodeBuffer, rootIndex);
   }
}
