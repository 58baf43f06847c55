/*
 * Evaluates a flat list of expression nodes to a single bool and reads named variables through
 * three abstract lookups that a subclass supplies. Evaluate dispatches on each node's type.
 * Literals and variables are reduced to truthiness, while operator nodes recurse into child nodes
 * found by index in the same list. Comparisons try several pairings in turn: a variable against a
 * literal of its own stored type, then a literal against a literal, then both sides widened to
 * double through TryGetNumber. Any pairing that none of these match yields false rather than an
 * error.
 */
using System;
using System.Collections.Generic;

public abstract class ExpressionEvaluator
{
   /// <summary>
   /// Each lookup returns true only when the name exists with that type. Callers try them in bool,
   /// float, int order, so a name stored under several types resolves to the first lookup that
   /// finds it.
   /// </summary>
   public abstract bool TryGetBool(string name, out bool value);
   public abstract bool TryGetFloat(string name, out float value);
   public abstract bool TryGetInt(string name, out int value);

   /// <summary>
   /// Children are referenced by LeftIndex and RightIndex into this same list, so the list must
   /// stay unchanged while evaluation runs. A node of any type not listed below evaluates to false.
   /// </summary>
   public bool Evaluate(List<AstNode> nodes, int nodeIndex)
   {
      var node = nodes[nodeIndex];

      switch (node.Type)
      {
         case AstNodeType.Variable:
            return EvaluateVariable(node);
         case AstNodeType.StringLiteral:
            // Truthiness rule: a string is true unless it is null or empty, and a number is true
            // unless it is zero, so 0.0 gives false and 7 gives true.
            return !string.IsNullOrEmpty(node.StringValue);
         case AstNodeType.FloatLiteral:
            return node.FloatValue != 0;
         case AstNodeType.IntLiteral:
            return node.IntValue != 0;
         case AstNodeType.BoolLiteral:
            return node.BoolValue;
         // An enum literal counts as true whatever its value.
         case AstNodeType.EnumLiteral:
            return true;
         case AstNodeType.BinaryOp:
            return EvaluateBinaryOp(nodes, node);
         case AstNodeType.UnaryOp:
            return EvaluateUnaryOp(nodes, node);
         default:
            return false;
      }
   }

   /// <summary>
   /// An unknown name is false, not an error. A name found only in the int dictionary goes through
   /// two failed lookups before it matches.
   /// </summary>
   private bool EvaluateVariable(AstNode node)
   {
      if (TryGetBool(node.Name, out var bVal))
      {
         return bVal;
      }

      if (TryGetFloat(node.Name, out var fVal))
      {
         return fVal != 0;
      }

      if (TryGetInt(node.Name, out var iVal))
      {
         return iVal != 0;
      }

      return false;
   }

   /// <summary>
   /// The comparison helpers receive operand indices rather than evaluated bools, because they need
   /// each operand's node type and raw value. An operator token not listed here evaluates to false.
   /// </summary>
   private bool EvaluateBinaryOp(List<AstNode> nodes, AstNode node)
   {
      switch (node.Op)
      {
         case TokenType.Equals:
            return CompareEqual(nodes, node.LeftIndex, node.RightIndex);
         case TokenType.NotEquals:
            return !CompareEqual(nodes, node.LeftIndex, node.RightIndex);
         case TokenType.GreaterThan:
            return CompareGreaterThan(nodes, node.LeftIndex, node.RightIndex);
         case TokenType.LessThan:
            return CompareLessThan(nodes, node.LeftIndex, node.RightIndex);
         case TokenType.GreaterThanOrEqual:
            return CompareGreaterThanOrEqual(nodes, node.LeftIndex, node.RightIndex);
         case TokenType.LessThanOrEqual:
            return CompareLessThanOrEqual(nodes, node.LeftIndex, node.RightIndex);
         case TokenType.And:
            // The non-short-circuit & and | evaluate both subtrees on every call, so all lookups
            // on the right run even when the left side already decides the result.
            return Evaluate(nodes, node.LeftIndex) & Evaluate(nodes, node.RightIndex);
         case TokenType.Or:
            return Evaluate(nodes, node.LeftIndex) | Evaluate(nodes, node.RightIndex);
         default:
            return false;
      }
   }

   private bool EvaluateUnaryOp(List<AstNode> nodes, AstNode node)
   {
      // Op is not checked and the operand is always negated; the parser builds unary nodes only
      // for not, with the operand in LeftIndex.
      return !Evaluate(nodes, node.LeftIndex);
   }

   /// <summary>
   /// Operands are matched by node type. An operand that is itself an operator node fits none of
   /// the branches, so the comparison returns false.
   /// </summary>
   private bool CompareEqual(List<AstNode> nodes, int leftIndex, int rightIndex)
   {
      var left = nodes[leftIndex];
      var right = nodes[rightIndex];

      // Try to get values from variables
      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.FloatLiteral &&
          TryGetFloat(left.Name, out float fLeft))
      {
         return fLeft == right.FloatValue;
      }

      if (left.Type == AstNodeType.FloatLiteral && right.Type == AstNodeType.Variable &&
          TryGetFloat(right.Name, out float fRight))
      {
         return left.FloatValue == fRight;
      }

      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.IntLiteral &&
          TryGetInt(left.Name, out int iLeft))
      {
         return iLeft == right.IntValue;
      }

      if (left.Type == AstNodeType.IntLiteral && right.Type == AstNodeType.Variable &&
          TryGetInt(right.Name, out int iRight))
      {
         return left.IntValue == iRight;
      }

      // Only equality has bool branches; the ordering helpers below have none, so comparing bools
      // with > or < yields false.
      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.BoolLiteral &&
          TryGetBool(left.Name, out bool bLeft))
      {
         return bLeft == right.BoolValue;
      }

      if (left.Type == AstNodeType.BoolLiteral && right.Type == AstNodeType.Variable &&
          TryGetBool(right.Name, out bool bRight))
      {
         return left.BoolValue == bRight;
      }

      // Direct literal comparisons
      if (left.Type == AstNodeType.FloatLiteral && right.Type == AstNodeType.FloatLiteral)
         return left.FloatValue == right.FloatValue;

      if (left.Type == AstNodeType.IntLiteral && right.Type == AstNodeType.IntLiteral)
         return left.IntValue == right.IntValue;

      if (left.Type == AstNodeType.BoolLiteral && right.Type == AstNodeType.BoolLiteral)
         return left.BoolValue == right.BoolValue;

      // String equality uses the C# == operator, which is ordinal and case-sensitive.
      if (left.Type == AstNodeType.StringLiteral && right.Type == AstNodeType.StringLiteral)
         return left.StringValue == right.StringValue;

      // Two variables are compared as bools only when both are stored as bools; otherwise the
      // numeric widening step below handles them.
      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.Variable &&
          TryGetBool(left.Name, out bool bVarLeft) && TryGetBool(right.Name, out bool bVarRight))
         return bVarLeft == bVarRight;

      // Mixed numbers: a float against an int, or one variable against another
      if (TryGetNumber(left, out double nLeft) && TryGetNumber(right, out double nRight))
         return nLeft == nRight;

      // Reached for pairings such as a string against a number, a variable missing from every
      // dictionary, or an operator node used as an operand.
      return false;
   }

   /// <summary>
   /// Uses the same ladder as CompareEqual but without the bool and string cases. For 1.5 &gt; 1, a
   /// float literal meets an int literal, the typed branches miss, and widening gives 1.5 &gt; 1.0,
   /// which is true.
   /// </summary>
   private bool CompareGreaterThan(List<AstNode> nodes, int leftIndex, int rightIndex)
   {
      var left = nodes[leftIndex];
      var right = nodes[rightIndex];

      // Try to get values from variables
      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.FloatLiteral &&
          TryGetFloat(left.Name, out float fLeft))
      {
         return fLeft > right.FloatValue;
      }

      if (left.Type == AstNodeType.FloatLiteral && right.Type == AstNodeType.Variable &&
          TryGetFloat(right.Name, out float fRight))
      {
         return left.FloatValue > fRight;
      }

      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.IntLiteral &&
          TryGetInt(left.Name, out int iLeft))
      {
         return iLeft > right.IntValue;
      }

      if (left.Type == AstNodeType.IntLiteral && right.Type == AstNodeType.Variable &&
          TryGetInt(right.Name, out int iRight))
      {
         return left.IntValue > iRight;
      }

      // Direct literal comparisons
      if (left.Type == AstNodeType.FloatLiteral && right.Type == AstNodeType.FloatLiteral)
         return left.FloatValue > right.FloatValue;

      if (left.Type == AstNodeType.IntLiteral && right.Type == AstNodeType.IntLiteral)
         return left.IntValue > right.IntValue;

      // Mixed numbers: a float against an int, or one variable against another
      if (TryGetNumber(left, out double nLeft) && TryGetNumber(right, out double nRight))
         return nLeft > nRight;

      return false;
   }

   /// <summary>
   /// Mirrors CompareGreaterThan with &lt; in every branch.
   /// </summary>
   private bool CompareLessThan(List<AstNode> nodes, int leftIndex, int rightIndex)
   {
      var left = nodes[leftIndex];
      var right = nodes[rightIndex];

      // Try to get values from variables
      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.FloatLiteral &&
          TryGetFloat(left.Name, out float fLeft))
      {
         return fLeft < right.FloatValue;
      }

      if (left.Type == AstNodeType.FloatLiteral && right.Type == AstNodeType.Variable &&
          TryGetFloat(right.Name, out float fRight))
      {
         return left.FloatValue < fRight;
      }

      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.IntLiteral &&
          TryGetInt(left.Name, out int iLeft))
      {
         return iLeft < right.IntValue;
      }

      if (left.Type == AstNodeType.IntLiteral && right.Type == AstNodeType.Variable &&
          TryGetInt(right.Name, out int iRight))
      {
         return left.IntValue < iRight;
      }

      // Direct literal comparisons
      if (left.Type == AstNodeType.FloatLiteral && right.Type == AstNodeType.FloatLiteral)
         return left.FloatValue < right.FloatValue;

      if (left.Type == AstNodeType.IntLiteral && right.Type == AstNodeType.IntLiteral)
         return left.IntValue < right.IntValue;

      // Mixed numbers: a float against an int, or one variable against another
      if (TryGetNumber(left, out double nLeft) && TryGetNumber(right, out double nRight))
         return nLeft < nRight;

      return false;
   }

   /// <summary>
   /// Mirrors CompareGreaterThan. Float values are compared exactly, with no tolerance.
   /// </summary>
   private bool CompareGreaterThanOrEqual(List<AstNode> nodes, int leftIndex, int rightIndex)
   {
      var left = nodes[leftIndex];
      var right = nodes[rightIndex];

      // Try to get values from variables
      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.FloatLiteral &&
          TryGetFloat(left.Name, out float fLeft))
      {
         return fLeft >= right.FloatValue;
      }

      if (left.Type == AstNodeType.FloatLiteral && right.Type == AstNodeType.Variable &&
          TryGetFloat(right.Name, out float fRight))
      {
         return left.FloatValue >= fRight;
      }

      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.IntLiteral &&
          TryGetInt(left.Name, out int iLeft))
      {
         return iLeft >= right.IntValue;
      }

      if (left.Type == AstNodeType.IntLiteral && right.Type == AstNodeType.Variable &&
          TryGetInt(right.Name, out int iRight))
      {
         return left.IntValue >= iRight;
      }

      // Direct literal comparisons
      if (left.Type == AstNodeType.FloatLiteral && right.Type == AstNodeType.FloatLiteral)
         return left.FloatValue >= right.FloatValue;

      if (left.Type == AstNodeType.IntLiteral && right.Type == AstNodeType.IntLiteral)
         return left.IntValue >= right.IntValue;

      // Mixed numbers: a float against an int, or one variable against another
      if (TryGetNumber(left, out double nLeft) && TryGetNumber(right, out double nRight))
         return nLeft >= nRight;

      return false;
   }

   /// <summary>
   /// Mirrors CompareGreaterThan with &lt;= in every branch.
   /// </summary>
   private bool CompareLessThanOrEqual(List<AstNode> nodes, int leftIndex, int rightIndex)
   {
      var left = nodes[leftIndex];
      var right = nodes[rightIndex];

      // Try to get values from variables
      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.FloatLiteral &&
          TryGetFloat(left.Name, out float fLeft))
      {
         return fLeft <= right.FloatValue;
      }

      if (left.Type == AstNodeType.FloatLiteral && right.Type == AstNodeType.Variable &&
          TryGetFloat(right.Name, out float fRight))
      {
         return left.FloatValue <= fRight;
      }

      if (left.Type == AstNodeType.Variable && right.Type == AstNodeType.IntLiteral &&
          TryGetInt(left.Name, out int iLeft))
      {
         return iLeft <= right.IntValue;
      }

      if (left.Type == AstNodeType.IntLiteral && right.Type == AstNodeType.Variable &&
          TryGetInt(right.Name, out int iRight))
      {
         return left.IntValue <= iRight;
      }

      // Direct literal comparisons
      if (left.Type == AstNodeType.FloatLiteral && right.Type == AstNodeType.FloatLiteral)
         return left.FloatValue <= right.FloatValue;

      if (left.Type == AstNodeType.IntLiteral && right.Type == AstNodeType.IntLiteral)
         return left.IntValue <= right.IntValue;

      // Mixed numbers: a float against an int, or one variable against another
      if (TryGetNumber(left, out double nLeft) && TryGetNumber(right, out double nRight))
         return nLeft <= nRight;

      return false;
   }

   /// <summary>
   /// Widens a literal or numeric variable to double so that floats and ints can be compared. value
   /// is assigned first because an out parameter must be set on every path. For a variable it is
   /// then overwritten, and when the method returns false the callers' &amp;&amp; stops before the
   /// value is used.
   /// </summary>
   private bool TryGetNumber(AstNode node, out double value)
   {
      value = node.Type == AstNodeType.FloatLiteral ? node.FloatValue : node.IntValue;
      if (node.Type == AstNodeType.FloatLiteral || node.Type == AstNodeType.IntLiteral)
         return true;

      // The float lookup runs before the int lookup, so a name held in both dictionaries takes its
      // float value.
      if (node.Type == AstNodeType.Variable && TryGetFloat(node.Name, out float fValue))
      {
         value = fValue;
         return true;
      }

      if (node.Type == AstNodeType.Variable && TryGetInt(node.Name, out int iValue))
      {
         value = iValue;
         return true;
      }

      return false;
   }
}
