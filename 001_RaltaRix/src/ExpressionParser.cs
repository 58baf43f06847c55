/*
 * Recursive-descent parser that turns the token list into a flat list of nodes linked by index and
 * returns the root's index. Precedence runs from loosest to tightest as or, and, not, comparison,
 * then primary (a parenthesised group, literal or identifier). The or, and and comparison levels
 * are left-associative. Children are always appended before their parent, so a parent's index is
 * greater than its children's.
 */
using System;
using System.Collections.Generic;

public class ExpressionParser
{
   private List<Token> _tokens;
   private int _tokenIndex;
   private List<AstNode> _nodes;

   /// <summary>
   /// Clears the shared node list at construction, discarding nodes from any earlier parse.
   /// </summary>
   public ExpressionParser(List<Token> tokens, List<AstNode> nodes)
   {
      _tokens = tokens;
      _tokenIndex = 0;
      _nodes = nodes;
      _nodes.Clear();
   }

   /// <summary>
   /// The final check requires every token to be consumed up to the End marker that the tokenizer
   /// appends. For "a b", a is parsed and then the check throws on the identifier b.
   /// </summary>
   public int Parse()
   {
      var root = ParseExpression();
      if (_tokens[_tokenIndex].Type != TokenType.End)
         throw new Exception($"Unexpected token: {_tokens[_tokenIndex].Type}");
      return root;
   }

   private int ParseExpression()
   {
      var node = ParseAnd();

      while (_tokens[_tokenIndex].Type == TokenType.Or)
      {
         _tokenIndex++; // Skip 'or'
         var right = ParseAnd();
         // Read before Add so that it equals the new node's position in the list.
         var index = _nodes.Count;
         _nodes.Add(new AstNode
         {
            Type = AstNodeType.BinaryOp,
            Op = TokenType.Or,
            LeftIndex = node,
            RightIndex = right
         });
         node = index;
      }

      return node;
   }

   private int ParseAnd()
   {
      var node = ParseNot();

      // For "(health > 50) && isAlive" the nodes become 0 health, 1 literal 50, 2 > (0,1), 3
      // isAlive and 4 && (2,3), and Parse returns 4.
      while (_tokens[_tokenIndex].Type == TokenType.And)
      {
         _tokenIndex++; // Skip 'and'
         var right = ParseNot();
         var index = _nodes.Count;
         _nodes.Add(new AstNode
         {
            Type = AstNodeType.BinaryOp,
            Op = TokenType.And,
            LeftIndex = node,
            RightIndex = right
         });
         node = index;
      }

      return node;
   }

   private int ParseNot()
   {
      // Not binds looser than comparisons, so "!a == b" becomes !(a == b), and the recursion lets
      // "!!x" nest.
      if (_tokens[_tokenIndex].Type == TokenType.Not)
      {
         _tokenIndex++; // Skip 'not'
         var operand = ParseNot();
         var index = _nodes.Count;
         _nodes.Add(new AstNode
         {
            Type = AstNodeType.UnaryOp,
            Op = TokenType.Not,
            LeftIndex = operand
         });
         return index;
      }

      return ParseComparison();
   }

   private int ParseComparison()
   {
      var node = ParseAdditive();

      // A chain such as a < b < c builds left-nested nodes, where the outer node compares an
      // operator node against c.
      while (_tokens[_tokenIndex].Type == TokenType.Equals ||
             _tokens[_tokenIndex].Type == TokenType.NotEquals ||
             _tokens[_tokenIndex].Type == TokenType.GreaterThan ||
             _tokens[_tokenIndex].Type == TokenType.LessThan ||
             _tokens[_tokenIndex].Type == TokenType.GreaterThanOrEqual ||
             _tokens[_tokenIndex].Type == TokenType.LessThanOrEqual)
      {
         var op = _tokens[_tokenIndex].Type;
         _tokenIndex++; // Skip operator
         var right = ParseAdditive();
         var index = _nodes.Count;
         _nodes.Add(new AstNode
         {
            Type = AstNodeType.BinaryOp,
            Op = op,
            LeftIndex = node,
            RightIndex = right
         });
         node = index;
      }

      return node;
   }

   private int ParseAdditive()
   {
      // For simplicity, we're focusing on comparison operators
      return ParsePrimary();
   }

   private int ParsePrimary()
   {
      if (_tokens[_tokenIndex].Type == TokenType.LeftParen)
      {
         _tokenIndex++; // Skip '('
         var node = ParseExpression();
         // An unclosed group fails here, because the End token is never a RightParen.
         if (_tokens[_tokenIndex].Type != TokenType.RightParen)
            throw new Exception("Expected ')'");
         _tokenIndex++; // Skip ')'
         return node;
      }

      return ParseLiteralOrVariable();
   }

   private int ParseLiteralOrVariable()
   {
      var token = _tokens[_tokenIndex];
      // The index is captured before the switch so that it names the single node added. The
      // default case throws before any node is added or the token index advances.
      var index = _nodes.Count;

      switch (token.Type)
      {
         case TokenType.Identifier:
            _nodes.Add(new AstNode
            {
               Type = AstNodeType.Variable,
               Name = token.Value
            });
            break;
         case TokenType.StringLiteral:
            _nodes.Add(new AstNode
            {
               Type = AstNodeType.StringLiteral,
               StringValue = token.Value
            });
            break;
         case TokenType.FloatLiteral:
            _nodes.Add(new AstNode
            {
               Type = AstNodeType.FloatLiteral,
               FloatValue = token.FloatValue
            });
            break;
         case TokenType.IntLiteral:
            _nodes.Add(new AstNode
            {
               Type = AstNodeType.IntLiteral,
               IntValue = token.IntValue
            });
            break;
         case TokenType.BoolLiteral:
            _nodes.Add(new AstNode
            {
               Type = AstNodeType.BoolLiteral,
               BoolValue = token.BoolValue
            });
            break;
         default:
            throw new Exception($"Unexpected token: {token.Type}");
      }

      _tokenIndex++;
      return index;
   }
}
