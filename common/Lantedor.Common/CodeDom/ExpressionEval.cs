// Written from its callers in 039 (the I/O zone page checks that a zone's formula can be evaluated): a boolean
// expression over named values. The formulas the page builds read "i1 | i2 | i4"; the grammar taken here is the
// plainest that holds them: names, true and false, ! (not), & (and), ^ (exclusive or), | (or), in that precedence,
// and parentheses.
using System;
using System.Collections.Generic;

namespace Lantedor.CodeDom
{
    public class ExpressionEval
    {
        private readonly Dictionary<string, bool> m_variables = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private string m_text;
        private int m_position;

        /// <summary>The expression evaluated.</summary>
        public string Expression { get; set; }

        public void SetVariable(string name, bool value)
        {
            m_variables[name] = value;
        }

        /// <summary>The expression's value; a <see cref="VariableNotFoundException"/> for a name with no value, a
        /// <see cref="FormatException"/> for a text that is no expression.</summary>
        public bool EvaluateBool()
        {
            m_text = Expression ?? string.Empty;
            m_position = 0;
            bool value = ParseOr();
            SkipSpaces();
            if (m_position < m_text.Length)
            {
                throw new FormatException("Unexpected '" + m_text[m_position] + "' at " + m_position + " in the expression.");
            }
            return value;
        }

        private bool ParseOr()
        {
            bool value = ParseXor();
            while (Accept('|'))
            {
                bool right = ParseXor();
                value = value || right;
            }
            return value;
        }

        private bool ParseXor()
        {
            bool value = ParseAnd();
            while (Accept('^'))
            {
                value ^= ParseAnd();
            }
            return value;
        }

        private bool ParseAnd()
        {
            bool value = ParseNot();
            while (Accept('&'))
            {
                bool right = ParseNot();
                value = value && right;
            }
            return value;
        }

        private bool ParseNot()
        {
            if (Accept('!'))
            {
                return !ParseNot();
            }
            if (Accept('('))
            {
                bool value = ParseOr();
                if (!Accept(')'))
                {
                    throw new FormatException("A ')' is missing at " + m_position + " in the expression.");
                }
                return value;
            }
            string name = ReadName();
            if (name.Length == 0)
            {
                throw new FormatException("A name is missing at " + m_position + " in the expression.");
            }
            if (string.Equals(name, "true", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(name, "false", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            bool variable;
            if (!m_variables.TryGetValue(name, out variable))
            {
                throw new VariableNotFoundException(name);
            }
            return variable;
        }

        private bool Accept(char symbol)
        {
            SkipSpaces();
            if (m_position < m_text.Length && m_text[m_position] == symbol)
            {
                m_position++;
                return true;
            }
            return false;
        }

        private string ReadName()
        {
            SkipSpaces();
            int start = m_position;
            while (m_position < m_text.Length && (char.IsLetterOrDigit(m_text[m_position]) || m_text[m_position] == '_'))
            {
                m_position++;
            }
            return m_text.Substring(start, m_position - start);
        }

        private void SkipSpaces()
        {
            while (m_position < m_text.Length && char.IsWhiteSpace(m_text[m_position]))
            {
                m_position++;
            }
        }
    }
}
