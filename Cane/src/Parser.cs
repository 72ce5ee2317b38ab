/*
 * Builds a tree of TreeNode values from a template string by recursive descent over the tokens
 * that Tokeniser.GetTokens returns. The static Parse creates a private instance, which keeps a
 * one-token lookahead in _currentToken and a stack of open nodes; each new child goes to the node
 * on top of the stack. The main loop handles text, variable and tag tokens. A for or if tag pushes
 * its node and a Block node, and the matching end tag pops both. Conditions descend through Or,
 * And, Equality, Relational, Not and Term, so each later level binds tighter. Every token is
 * consumed through Match, which throws ApplicationException on a mismatch.
 */
using System;
using System.Collections.Generic;

namespace Cane
{
	public class Parser
	{
		/// <summary>
		/// Each call builds a fresh instance, so the stack and enumerator state are not shared
		/// between templates.
		/// </summary>
		public static TreeNode Parse(string template)
		{
			var parser = new Parser(template);
			return parser.Parse();
		}

		private readonly string _template;
		private IEnumerator<Token> _tokens;
		/// <summary>
		/// The bottom entry is the root pushed by Parse; each open for or if adds two entries above
		/// it, the node and then its current Block.
		/// </summary>
		private readonly Stack<TreeNode> _resultStack = new Stack<TreeNode>();

		/// <summary>
		/// This lookahead becomes null once the tokens run out, which ends the main loop.
		/// </summary>
		private Token _currentToken;

		private Parser(string template)
		{
			_template = template;
		}

		private TreeNode Parse()
		{
			_resultStack.Push(new TreeNode());
			_tokens = Tokeniser.GetTokens(_template).GetEnumerator();
			// An empty template gives a null lookahead here, so Parse returns an empty root.
			_currentToken = _tokens.MoveNext() ? _tokens.Current : null;
			
			while (_currentToken != null)
			{
				switch (_currentToken.TokenType)
				{
					case TokenType.Text:
						_resultStack
							.Peek()
							.Children.Add(new TreeNode
							{
								NodeType = NodeType.Text,
								Value = _currentToken.Value
							});
						Match(TokenType.Text);
						break;

					case TokenType.StartVariable:
						// Variable output must be StartVariable, then a name with optional
						// filters, then EndVariable.
						Match(TokenType.StartVariable);
						_resultStack.Peek().Children.Add(Variable());
						Match(TokenType.EndVariable);
						break;

					case TokenType.StartTag:
						ParseTag();
						break;

					default:
						throw new ApplicationException(string.Format(
							"Unexpected token  {0} at line {1} column {2}",
							_currentToken.Value,
							_currentToken.Line,
							_currentToken.Column));
				}
			}
			// A for or if left open leaves its node and block above the root.
			if (_resultStack.Count > 1)
			{
				// This drops the open Block so that Peek reaches the For or If node, whose type
				// fills the message, for example "for tag without endfor tag".
				_resultStack.Pop();
				throw new ApplicationException(string.Format("{0} tag without end{0} tag", _resultStack.Peek().NodeType.ToString().ToLower()));
			}
			return _resultStack.Peek();
		}

		private void ParseTag()
		{
			Match(TokenType.StartTag);
			// The tag name is still the current token here, and each case consumes it. For an
			// unknown name no case matches, and Match(EndTag) below then throws on the Name token.
			switch ((string)_currentToken.Value)
			{
				case "for":
					{
						var forNode = new TreeNode { NodeType = NodeType.For };
						Match(TokenType.Name, "for");
						// For "for x in items" the For node gets an Indexed child holding x, then
						// a Variable child for items.
						forNode.Children.Add(
							new TreeNode
							{
								NodeType = NodeType.Indexed,
								Value = _currentToken.Value
							});
						Match(TokenType.Name);
						Match(TokenType.Name, "in");
						forNode.Children.Add(Variable());
						_resultStack.Peek().Children.Add(forNode);
						// For is pushed before its Block so that body content lands in the Block
						// as the For's last child.
						_resultStack.Push(forNode);
						var forBlock = new TreeNode { NodeType = NodeType.Block };
						_resultStack.Peek().Children.Add(forBlock);
						_resultStack.Push(forBlock);
					}
					break;

				case "endfor":
					Match(TokenType.Name, "endfor");
					// Both pops must succeed in order, Block then For. Inside an if body the first
					// pop takes the if's Block and the second takes the If, so this throws instead
					// of closing the wrong tag.
					if (_resultStack.Pop().NodeType != NodeType.Block
					    || _resultStack.Pop().NodeType != NodeType.For)
					{
						throw new ApplicationException(string.Format(
							"endfor tag without for tag at line {0} column {1}",
							_currentToken.Line,
							_currentToken.Column));
					}

					break;


				case "if":
					{
						Match(TokenType.Name, "if");
						var ifNode = new TreeNode { NodeType = NodeType.If };
						// The If node is pushed before its condition is parsed. Its children are
						// therefore the condition first and then the Block.
						_resultStack.Peek().Children.Add(ifNode);
						_resultStack.Push(ifNode);
						ifNode.Children.Add(Expression());
						var ifBlock = new TreeNode { NodeType = NodeType.Block };
						_resultStack.Peek().Children.Add(ifBlock);
						_resultStack.Push(ifBlock);
					}
					break;

				case "else":
					Match(TokenType.Name, "else");
					// Only the if's Block is popped, and the If stays open. The else Block becomes
					// the If's third child, and endif later pops it together with the If.
					if (_resultStack.Pop().NodeType != NodeType.Block
						|| _resultStack.Peek().NodeType != NodeType.If)
					{
						throw new ApplicationException(string.Format(
							"else tag without if tag at line {0} column {1}",
							_currentToken.Line,
							_currentToken.Column));
					}
					var elseBlock = new TreeNode { NodeType = NodeType.Block };
					_resultStack.Peek().Children.Add(elseBlock);
					_resultStack.Push(elseBlock);
					break;

				case "endif":
					Match(TokenType.Name, "endif");
					if (_resultStack.Pop().NodeType != NodeType.Block
						|| _resultStack.Pop().NodeType != NodeType.If)
					{
						throw new ApplicationException(string.Format(
							"endif tag without if tag at line {0} column {1}",
							_currentToken.Line,
							_currentToken.Column));
					}
					break;
			}

			Match(TokenType.EndTag);
		}

		private TreeNode Expression()
		{
			return Or();
		}

		private TreeNode Or()
		{
			var node = And();
			// The loop builds left-associative nodes: a or b or c becomes Or(Or(a, b), c).
			while (_currentToken.TokenType == TokenType.Or)
			{
				Match(TokenType.Or);
				node = new TreeNode(NodeType.Or, new[] { node, And() });
			}
			return node;
		}

		private TreeNode And()
		{
			var node = Equality();
			while (_currentToken.TokenType == TokenType.And)
			{
				Match(TokenType.And);
				node = new TreeNode(NodeType.And, new[] { node, Equality() });
			}
			return node;
		}

		private TreeNode Equality()
		{
			var node = Relational();
			// Unlike Or and And, this takes at most one operator and has no loop.
			switch (_currentToken.TokenType)
			{
				case TokenType.Equal:
					Match(TokenType.Equal);
					return new TreeNode(NodeType.Equal, new[] { node, Relational() });

				case TokenType.NotEqual:
					Match(TokenType.NotEqual);
					return new TreeNode(NodeType.NotEqual, new[] { node, Relational() });

				default:
					return node;
			}

		}

		private TreeNode Relational()
		{
			var node = Not();
			switch (_currentToken.TokenType)
			{
				case TokenType.GreaterThan:
					Match(TokenType.GreaterThan);
					return new TreeNode(NodeType.GreaterThan, new[] { node, Not() });

				case TokenType.LessThan:
					Match(TokenType.LessThan);
					return new TreeNode(NodeType.LessThan, new[] { node, Not() });

				case TokenType.GreaterThanEqual:
					Match(TokenType.GreaterThanEqual);
					return new TreeNode(NodeType.GreaterThanEqual, new[] { node, Not() });

				case TokenType.LessThanEqual:
					Match(TokenType.LessThanEqual);
					return new TreeNode(NodeType.LessThanEqual, new[] { node, Not() });

				default:
					return node;
			}
		}

		private TreeNode Not()
		{
			// Not covers a single Term, so "not a == b" becomes Equal(Not(a), b).
			if (_currentToken.TokenType == TokenType.Not)
			{
				Match(TokenType.Not);
				return new TreeNode(NodeType.Not, new[] { Term() });
			}

			return Term();
		}

		private TreeNode Term()
		{
			switch (_currentToken.TokenType)
			{
				case TokenType.True:
					Match(TokenType.True);
					return new TreeNode
					{
						NodeType = NodeType.Boolean,
						Value = true
					};

				case TokenType.False:
					Match(TokenType.False);
					return new TreeNode
					{
						NodeType = NodeType.Boolean,
						Value = false
					};

				case TokenType.Name:
					return Variable();

				case TokenType.String:
					var stringNode = new TreeNode
					{
						NodeType = NodeType.String,
						Value = _currentToken.Value
					};
					Match(TokenType.String);
					return stringNode;

				case TokenType.Number:
					var numberNode = new TreeNode
					{
						NodeType = NodeType.Number,
						Value = _currentToken.Value
					};
					Match(TokenType.Number);
					return numberNode;

				case TokenType.OpenBracket:
					// Brackets restart at Expression, which lets or and and be grouped inside a
					// comparison.
					Match(TokenType.OpenBracket);
					var node = Expression();
					Match(TokenType.CloseBracket);
					return node;

				default:
					throw new ApplicationException(string.Format(
						"Unexpected token at line {0} column {1}",
						_currentToken.Line,
						_currentToken.Column));
			}
		}

		private TreeNode Variable()
		{
			var node = new TreeNode
			{
				NodeType = NodeType.Variable,
				Value = _currentToken.Value
			};
			Match(TokenType.Name);

			// Each separator adds one Filter child, in the order the filters appear.
			while (_currentToken.TokenType == TokenType.FilterSeparator)
			{
				node.Children.Add(ParseFilter());
			}

			return node;
		}

		private TreeNode ParseFilter()
		{
			Match(TokenType.FilterSeparator);
			var node = new TreeNode 
			{
				NodeType = NodeType.Filter,
				Value = _currentToken.Value
			};
			Match(TokenType.Name);

			// AddRange enumerates the lazy iterator at once, so its Match calls run before
			// ParseFilter returns. A filter without parameters gets no children.
			node.Children.AddRange(ParseFilterParameters());
			return node;
		}

		private IEnumerable<TreeNode> ParseFilterParameters()
		{
			// For "| f "a", 2" this yields two Parameter nodes. It stops after any parameter that
			// is not followed by a ParameterSeparator.
			while (_currentToken.TokenType == TokenType.String
				|| _currentToken.TokenType == TokenType.Number)
			{
				yield return new TreeNode
				{
					NodeType = NodeType.Parameter,
					Value = _currentToken.Value
				};
				// This matches whichever of the two types the loop accepted, so the check cannot
				// fail.
				Match(_currentToken.TokenType == TokenType.String ? TokenType.String : TokenType.Number);
				if (_currentToken.TokenType != TokenType.ParameterSeparator)
				{
					yield break;
				}
				Match(TokenType.ParameterSeparator);
			}
		}

		private void Match(TokenType tokenType, string value)
		{
			// The value is checked before the type, so a wrong keyword reports the value message.
			if (!Equals(_currentToken.Value, value))
			{
				throw new ApplicationException(string.Format(
					"Unexpected token value, was {0} when should be {1} at line {2} column {3}",
					_currentToken.Value,
					value,
					_currentToken.Line,
					_currentToken.Column));
			}
			Match(tokenType);
		}

		private void Match(TokenType tokenType)
		{
			if (_tokens.Current.TokenType != tokenType)
			{
				throw new ApplicationException(string.Format(
					"Unexpected token type, was {0} when should be {1} at line {2} column {3}",
					_currentToken.TokenType,
					tokenType,
					_currentToken.Line,
					_currentToken.Column));
			}
			
			// This advances one token. At the end of the stream the lookahead becomes null.
			_currentToken = _tokens.MoveNext() ? _tokens.Current : null;
		}
	}
}
