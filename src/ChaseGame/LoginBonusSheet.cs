/*
 * Immutable description of one login bonus sheet: identifier, title, entries, begin and end dates
 * and two character poses, all set in the constructor.
 */
using System;
using System.Collections.Generic;

namespace ChaseGame
{
    public class LoginBonusSheet
    {
        public LoginBonusSheet(string identifier, string title, IEnumerable<LoginBonus> contents, DateTime beginDate, DateTime endDate, CharacterPose leftCharacter, CharacterPose rigntCharcter)
        {
            Identifier = identifier;
            Title = title;
            // Copies the entries into a new list, so later changes to the caller's sequence do not
            // show here, and a null sequence gives empty Contents instead of null.
            Contents = new List<LoginBonus>(contents ?? new LoginBonus[0]);
            BeginDate = beginDate;
            EndDate = endDate;
            LeftCharacter = leftCharacter;
            RigntCharcter = rigntCharcter;
        }

        public string Identifier { get; }
        public string Title { get; }
        public IEnumerable<LoginBonus> Contents { get; }
        public DateTime BeginDate { get; }
        public DateTime EndDate { get; }
        public CharacterPose LeftCharacter { get; }
        public CharacterPose RigntCharcter { get; }
    }
}
