/*
 * Defines flat value types for an expression language: Token pairs a TokenType with its parsed
 * string, float, int or bool payload, and AstNode holds one syntax tree node whose children are
 * referenced by integer index rather than by reference.
 */
using System;

public enum TokenType
{
    Identifier,
    StringLiteral,
    FloatLiteral,
    IntLiteral,
    BoolLiteral,
    EnumLiteral,
    
    Equals,
    NotEquals,
    GreaterThan,
    LessThan,
    GreaterThanOrEqual,
    LessThanOrEqual,
    
    And,
    Or,
    Not,
    
    LeftParen,
    RightParen,
    
    End
}

public struct Token
{
    public TokenType Type;
    public string Value;
    public float FloatValue;
    public int IntValue;
    public bool BoolValue;
}

public enum AstNodeType
{
    Variable,
    StringLiteral,
    FloatLiteral,
    IntLiteral,
    BoolLiteral,
    EnumLiteral,
    
    BinaryOp,
    UnaryOp
}

public struct AstNode
{
    public AstNodeType Type;
    public string Name;
    public float FloatValue;
    public int IntValue;
    public bool BoolValue;
    public string StringValue;
    /// <summary>
    /// Op holds an operator as a TokenType value, such as Equals, And or Not.
    /// </summary>
    public TokenType Op;
    public int LeftIndex;
    public int RightIndex;
}
