/*
 * A path such as //Level/xPos, split at its slashes into one token per tag name. Empty parts are
 * skipped, so the names lead down from the tag the query is asked of. Next hands the tokens out in
 * order and gives null once they are used up.
 */
using System;
using System.Collections.Generic;

namespace LibNbt.Queries
{
    public class TagQuery
    {
        private readonly List<TagQueryToken> _tokens = new List<TagQueryToken>();
        private int _currentToken;

        public TagQuery(string query)
        {
            foreach (string name in query.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                _tokens.Add(new TagQueryToken { Query = this, Name = name });
            }
        }

        internal TagQueryToken Next()
        {
            return _currentToken < _tokens.Count ? _tokens[_currentToken++] : null;
        }
    }
}
