/*
 * Holds the live state of a field attack for the attack bar, either copied from a FieldAttackObj
 * server result or simulated locally by trainingUpdateScore. Every constructor and update ends in
 * ShowResults, so UIMenager.share must exist before any instance is created or changed.
 */
using UnityEngine;

public class GameFieldAttackData {
    public int protectionLevelReduction;
    public int currentBalance;
    public int wallLevel;
    /// <summary>
    /// Both constructors overwrite these initializers.
    /// </summary>
    public int defenderLevel = 10;
    public int attemptPrice;
    public int protectionLevel = 5;
    public long tokens;
    public FieldAttackObj.Outcome outcome;

    public GameFieldAttackData (FieldAttackObj obj)
    {
        wallLevel = obj.wallLevel;
        defenderLevel = obj.defenderLevel;
        currentBalance = obj.currentBalance;
        attemptPrice = obj.attemptPrice;
        protectionLevelReduction = obj.protectionLevelReduction;
        protectionLevel = obj.field.currentProtectionLevel;
        outcome = obj.outcome;
        // Tokens come from the attacking user in the server result.
        tokens = obj.attacker.tokens;

        ShowResults();
    }

    public GameFieldAttackData (
        long _tokens = 0,
        int _attemptPrice = 0,
        int _protectionLevel = 4,
        int _wallLevel = 0,
        int _defenderLevel = 2,
        int _currentBalance = 0
    )
    {
        currentBalance = _currentBalance;
        attemptPrice = _attemptPrice;
        wallLevel = _wallLevel;
        defenderLevel = _defenderLevel;
        protectionLevel = _protectionLevel;
        tokens = _tokens;

        outcome = FieldAttackObj.Outcome.START;

        protectionLevelReduction = 0;

        ShowResults();

    }

    public void UpdateByApiObj (FieldAttackObj obj) {
        wallLevel = obj.wallLevel;
        defenderLevel = obj.defenderLevel;
        currentBalance = obj.currentBalance;
        attemptPrice = obj.attemptPrice;
        protectionLevelReduction = obj.protectionLevelReduction;
        protectionLevel = obj.field.currentProtectionLevel;
        outcome = obj.outcome;
        tokens = obj.attacker.tokens;

        ShowResults();
    }

    public void ShowResults () {
        UIMenager.share.UpdateFieldAttackBar(this);
    }

    public bool isFinish () {
        return (outcome == FieldAttackObj.Outcome.SUCCESS);
    }

    public bool enoughTokens () {
        // An exact balance counts as enough: 10 tokens with a price of 10 gives true.
        return ((tokens - attemptPrice) >= 0);
    }

    /// <summary>
    /// Charges the attempt price whether or not the shot scores, moving it from tokens into
    /// currentBalance. Starting at protectionLevel 4, each goal lowers the level by one and raises
    /// the reduction by one, so goals two, three and four set wallLevel to 2, 4 and 6. The fourth
    /// goal reaches level 0 and SUCCESS; an earlier goal gives PARTIAL and a miss gives FAIL.
    /// </summary>
    public void trainingUpdateScore (bool isGoal) {
        currentBalance = currentBalance + attemptPrice;
        tokens = tokens - attemptPrice;

        if (isGoal) {
            protectionLevelReduction++;
            protectionLevel--;
        }

        if (protectionLevelReduction == 2) {
            wallLevel = 2;
        }
        else if (protectionLevelReduction == 3) {
            wallLevel = 4;
        }
        else if (protectionLevelReduction == 4) {
            wallLevel = 6;
        }


        if (protectionLevel == 0) {
            outcome = FieldAttackObj.Outcome.SUCCESS;
        } else if (isGoal) {
            outcome = FieldAttackObj.Outcome.PARTIAL;
        } else {
            outcome = FieldAttackObj.Outcome.FAIL;
        }

        ShowResults();
    }
}
