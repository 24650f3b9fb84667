/*
 * Connects an input side, a data access layer and an output presenter for matching. The
 * constructor registers this object with the data access. Outgoing chat goes through the data
 * access when the entity allows it, while received chat and player entries are passed straight to
 * the output.
 */
using UnityEngine;
using ChaseGame;

public class MatchingUseCase : IInputMatching
{
    //--------- fields ---------
    private IOutputMatching output;
    private IDataAccessMatching dataAccess;
    private MatchingEntity entity;

    //--------- constructor ---------
    public MatchingUseCase(IOutputMatching o, IDataAccessMatching da)
    {
        output = o;
        dataAccess = da;
        dataAccess.UseCase(this);
        entity = new MatchingEntity();
    }

    public void ChangeChatMode()
    {
        var chatMode = entity.ChangeChatMode();
        output.ChangeChatMode(chatMode);
    }

    public void SendChatMessage(int chatNumber)
    {
        // When the entity refuses sending, the message is shown only locally, as Yours slot 0.
        if (entity.SendableChatMessage())
        {
            dataAccess.SendChatMessage(chatNumber);
        }
        else
        {
            output.RecvChatMessage(MatchingEntityDefines.MatchingTeams.Yours, 0, chatNumber);
        }
    }

    public void RecvChatMessage(MatchingEntityDefines.MatchingTeams team, int entryNumber, int chatNubmer)
    {
        output.RecvChatMessage(team, entryNumber, chatNubmer);
    }

    public void SetPlayer(MatchingEntityDefines.MatchingTeams team, int entryNumber,  int networkPlayerId)
    {
        dataAccess.SetupPlayer(team, entryNumber, networkPlayerId);
    }

    public void EntryPlayer(MatchingEntityDefines.MatchingTeams team, int number, MatchingEntityPlayerInfo playerInfo)
    {
        output.SetEntryPlayer(team, number, playerInfo);
    }
}
