/*
 * Scans an input string left to right into Token values appended to a caller-supplied list, and
 * finishes with an End token that the parser relies on to stop. Each loop step picks a scanner
 * from the current character. Whitespace is skipped, a letter starts an identifier or bool, a
 * digit starts a number, and a double quote starts a string. Anything else must be an operator or
 * a parenthesis, or the scan throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class ExpressionTokenizer
{
   private string _input;
   private int _position;
   private List<Token> _tokens;

   public ExpressionTokenizer(string input, List<Token> tokens)
   {
      _input = input;
      _position = 0;
      _tokens = tokens;
      // Clearing the caller's list here is what lets one buffer serve repeated calls.
      _tokens.Clear();
   }

   public void Tokenize()
   {
      while (_position < _input.Length)
      {
         char current = _input[_position];

         if (char.IsWhiteSpace(current))
         {
            _position++;
            continue;
         }

         if (char.IsLetter(current))
         {
            TokenizeIdentifierOrEnumOrBool();
            continue;
         }

         if (char.IsDigit(current))
         {
            TokenizeNumber();
            continue;
         }

         if (current == '"')
         {
            TokenizeString();
            continue;
         }

         TokenizeOperatorOrParen();
      }

      // End is appended even for empty input, so an empty string yields only End, and the parser
      // then throws on it as an unexpected token.
      _tokens.Add(new Token { Type = TokenType.End });
   }

   /// <summary>
   /// Identifiers start with a letter and continue over letters, digits and underscores. Only the
   /// exact lowercase words true and false become bool literals, so True stays an identifier.
   /// </summary>
   private void TokenizeIdentifierOrEnumOrBool()
   {
      int start = _position;
      while (_position < _input.Length && (char.IsLetterOrDigit(_input[_position]) || _input[_position] == '_'))
      {
         _position++;
      }

      string value = _input.Substring(start, _position - start);
      if (value == "true" || value == "false")
      {
         _tokens.Add(new Token { Type = TokenType.BoolLiteral, BoolValue = value == "true" });
         return;
      }

      _tokens.Add(new Token { Type = TokenType.Identifier, Value = value });
   }

   /// <summary>
   /// Digits and dots are consumed together, and a second dot throws: "1.2.3" fails at its second
   /// dot, while "12" becomes an int and "1.5" becomes a float.
   /// </summary>
   private void TokenizeNumber()
   {
      int start = _position;
      bool hasDecimal = false;

      while (_position < _input.Length && (char.IsDigit(_input[_position]) || _input[_position] == '.'))
      {
         if (_input[_position] == '.')
         {
            if (hasDecimal)
               throw new Exception("Invalid number format");
            hasDecimal = true;
         }

         _position++;
      }

      string value = _input.Substring(start, _position - start);
      if (hasDecimal)
      {
         // Invariant culture makes the dot the decimal separator under any locale.
         float floatValue = float.Parse(value, CultureInfo.InvariantCulture);
         _tokens.Add(new Token { Type = TokenType.FloatLiteral, FloatValue = floatValue });
      }
      else
      {
         // int.Parse throws OverflowException for a value beyond int range, such as 3000000000.
         int intValue = int.Parse(value);
         _tokens.Add(new Token { Type = TokenType.IntLiteral, IntValue = intValue });
      }
   }

   /// <summary>
   /// There are no escape sequences; the value runs to the next quote. Without a closing quote, the
   /// rest of the input becomes the value and the position steps past the end, which ends the main
   /// loop.
   /// </summary>
   private void TokenizeString()
   {
      _position++; // Skip opening quote
      int start = _position;
      while (_position < _input.Length && _input[_position] != '"')
      {
         _position++;
      }

      string value = _input.Substring(start, _position - start);
      _tokens.Add(new Token { Type = TokenType.StringLiteral, Value = value });
      _position++; // Skip closing quote
   }

   private void TokenizeOperatorOrParen()
   {
      char current = _input[_position];
      switch (current)
      {
         // A lone '=' breaks out to the throw below; only "==" is accepted.
         case '=':
            if (_position + 1 < _input.Length && _input[_position + 1] == '=')
            {
               _position += 2;
               _tokens.Add(new Token { Type = TokenType.Equals });
               return;
            }
            break;
         // '!' becomes Not unless it is followed by '=', so "!=" is a single NotEquals token.
         case '!':
            if (_position + 1 < _input.Length && _input[_position + 1] == '=')
            {
               _position += 2;
               _tokens.Add(new Token { Type = TokenType.NotEquals });
               return;
            }
            _position++;
            _tokens.Add(new Token { Type = TokenType.Not });
            return;
         case '>':
            if (_position + 1 < _input.Length && _input[_position + 1] == '=')
            {
               _position += 2;
               _tokens.Add(new Token { Type = TokenType.GreaterThanOrEqual });
               return;
            }
            _position++;
            _tokens.Add(new Token { Type = TokenType.GreaterThan });
            return;
         case '<':
            if (_position + 1 < _input.Length && _input[_position + 1] == '=')
            {
               _position += 2;
               _tokens.Add(new Token { Type = TokenType.LessThanOrEqual });
               return;
            }
            _position++;
            _tokens.Add(new Token { Type = TokenType.LessThan });
            return;
         // A single '&' or '|' is rejected; only the doubled forms are operators.
         case '&':
            if (_position + 1 < _input.Length && _input[_position + 1] == '&')
            {
               _position += 2;
               _tokens.Add(new Token { Type = TokenType.And });
               return;
            }
            break;
         case '|':
            if (_position + 1 < _input.Length && _input[_position + 1] == '|')
            {
               _position += 2;
               _tokens.Add(new Token { Type = TokenType.Or });
               return;
            }
            break;
         case '(':
            _position++;
            _tokens.Add(new Token { Type = TokenType.LeftParen });
            return;
         case ')':
            _position++;
            _tokens.Add(new Token { Type = TokenType.RightParen });
            return;
      }

      // Reached for any character not handled above, including '-', '+' and a leading underscore.
      throw new Exception($"Unexpected character: {_input[_position]}");
   }
}
