/*
 * Drives rounds of play through Scene, mostly after Clear, which leaves only the human at the
 * arena's middle on score 0, with no food, portals or AIs. Spawn brings one AI back at a given
 * place and score and waits 0.4 seconds, and SetScore refreshes a spinner through CheckInfo. Some
 * tests step the engine with "wait" commands; others call CollisionBetweenPlayers directly to
 * check the score arithmetic without physics. The expected numbers are worked cases of the rules
 * for scoring, bumping, AI states, the scoreboard and end-of-round pay.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using TagColor = PlayerController.TagModeColor;
using TeamColor = PlayerController.TeamModeColor;

public class RoundTests
{
    /// <summary>
    /// Reads the text under a scoreboard bar, numbered from 1 at the top.
    /// </summary>
    private static Text BarText(int bar) => Engine.Find("ScoreBar" + bar).GetComponentInChildren<Text>();

    [Fact]
    public void JoystickSteersTheHumanSpinner()
    {
        var scene = new Scene().Play().Clear();
        // A drag from 300,300 to 400,300 points the stick along +x. After a second the human is
        // past x 2 and still on z 0.
        scene.Do("touch 300 300", "drag 400 300", "wait 1");
        var position = scene.Human.transform.position;
        Assert.True(position.x > 2 && Math.Abs(position.z) < 0.01f, position.ToString());

        // Releasing clears the joystick's click flag and its input vector.
        scene.Do("release");
        Assert.False(InGameUIManager.instance.moveJoystick.isClicked);
        Assert.Equal(Vector3.zero, InGameUIManager.instance.moveJoystick.inputVector);
    }

    [Fact]
    public void EatenFoodScoresAndComesBackElsewhere()
    {
        var scene = new Scene().Play();
        // The food is taken before Clear, which empties the foods list, and is then put back,
        // active, 0.6 from the human.
        var food = FarmManager.instance.foods[0];
        scene.Clear();
        FarmManager.instance.foods.Add(food);
        food.SetActive(true);
        Scene.Place(food, 0.6f, 0);

        // Within 0.1 s the food is eaten for one point. Within 1.5 s more it is active again at
        // another place.
        scene.Do("wait 0.1");
        Assert.Equal(1, scene.Human.currentScore);
        Assert.False(food.activeSelf);

        scene.Do("wait 1.5");
        Assert.True(food.activeSelf);
        Assert.NotEqual(new Vector3(0.6f, 0, 0), food.transform.position);
    }

    [Fact]
    public void XpFoodGivesTheHumanNinetyAndAnAiOneHundredTwentyFivePercent()
    {
        var scene = new Scene().Play().Clear();
        var ai = scene.Spawn(1, 0, 10, 10);
        // A null state stops the AI, so it stays on its XP food.
        ai.aiController.currentState = null;

        // XP food worth 20 gives the human 18 (90%) and the AI 25 (125%).
        foreach (var (player, expected) in new[] { (scene.Human, 18), (ai, 25) })
        {
            var xpFood = player.myXpFoods[0];
            xpFood.gameObject.SetActive(true);
            xpFood.xpValue = 20;
            Scene.Place(xpFood, player.transform.position.x, player.transform.position.z);
            scene.Do("wait 0.8");
            Assert.Equal(expected, player.currentScore);
        }
    }

    /// <summary>
    /// The pull radius grows with score up to a cap. At score 0, food 2.5 away stays; at 1000 it is
    /// pulled and eaten within 0.3 s; at 100000, food 5 away still stays.
    /// </summary>
    [Theory]
    [InlineData(0, 2.5f, false)]
    [InlineData(1000, 2.5f, true)]
    [InlineData(100000, 5f, false)]
    public void MagnetPullsFoodWithinARadiusThatGrowsWithScoreUpToItsCap(int score, float distance, bool pulled)
    {
        var scene = new Scene().Play();
        var food = FarmManager.instance.foods[0];
        scene.Clear();
        Scene.SetScore(scene.Human, score);
        food.SetActive(true);
        Scene.Place(food, distance, 0);

        scene.Do("wait 0.3");
        Assert.Equal(pulled, !food.activeSelf);
    }

    /// <summary>
    /// The expected values fit spin = 200 + 0.4 × score (0 → 200, 100 → 240, 1000 → 600). Speed
    /// falls from 12 to 10.9 at 100 and reaches its floor of 5 by 1000.
    /// </summary>
    [Theory]
    [InlineData(0, 12f, 200f)]
    [InlineData(100, 10.9f, 240f)]
    [InlineData(1000, 5f, 600f)]
    public void ScoreSetsSpinAndSpeedWithASpeedFloor(int score, float speed, float spin)
    {
        var scene = new Scene().Play().Clear();
        Scene.SetScore(scene.Human, score);
        var mesh = scene.Human.playerRenderer.transform;
        var before = mesh.localRotation.eulerAngles.z;

        // One direct Move and UpdateMe give a single frame's velocity and rotation, each the
        // per-second value times Time.deltaTime.
        scene.Human.Move(new Vector3(1, 0, 0));
        scene.Human.UpdateMe();
        Assert.Equal(speed * Time.deltaTime, scene.Human.GetComponent<Rigidbody>().velocity.x, 4);
        // Mathf.Repeat folds the angle change into 0–360, so a rotation that wraps past 360 still
        // compares.
        Assert.Equal(spin * Time.deltaTime, Mathf.Repeat(mesh.localRotation.eulerAngles.z - before, 360), 2);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PortalThrowsTheSpinnerAlongTheStickOrARandomWay(bool stick)
    {
        var scene = new Scene().Play().Clear();
        var portal = FarmManager.instance.portals[0];
        portal.SetActive(true);
        Scene.Place(portal, 0, 0);
        // With the stick held along +x the throw goes that way. Without it the direction is
        // random, so only the throw's size is checked.
        if (stick)
            scene.Do("touch 300 300", "drag 400 300");

        var body = scene.Human.GetComponent<Rigidbody>();
        var jump = Vector3.zero;
        // The throw is taken as the largest velocity change between consecutive frames over 25
        // steps.
        for (var i = 0; i < 25; i++)
        {
            var before = body.velocity;
            Engine.Step();
            if ((body.velocity - before).magnitude > jump.magnitude)
                jump = body.velocity - before;
        }

        Assert.True(jump.magnitude > 8 && (!stick || jump.x > 8), jump.ToString());
    }

    [Fact]
    public void BumpingKillsASmallerSpinnerWithNoticeKillCountAndDrops()
    {
        var scene = new Scene().Play().Clear();
        // Waiting 2.5 s wears off the human's spawn shield, which would otherwise keep its score.
        scene.Do("wait 2.5");
        var ai = scene.Spawn(1, 9, 5, 0);
        Scene.SetScore(scene.Human, 100);
        // The human on 100 bumps an AI on 9. The AI dies and the human drops to 99 with one kill
        // and a notice. The AI leaves five XP foods worth 1 and is gone within 1.5 s.
        Scene.Place(ai, 0.9f, 0);

        Assert.Contains("Killed : " + ai.name, scene.Do("wait 0.1", "show"));
        Assert.Equal(1, scene.Human.totalKill);
        Assert.Equal(99, scene.Human.currentScore);
        Assert.Equal(5, ai.myXpFoods.Count(food => food.gameObject.activeSelf && food.xpValue == 1));
        scene.Do("wait 1.5");
        Assert.False(ai.gameObject.activeSelf);
    }

    [Fact]
    public void BumpTakesATenthOfTheOthersScoreAndDropsSixtyPercentOfTheLoss()
    {
        var scene = new Scene().Play().Clear();
        var big = scene.Spawn(1, 250, 10, 10);
        var small = scene.Spawn(2, 50, -10, -10);

        // Each spinner loses a tenth of the other's score: 250 − 5 = 245 and 50 − 25 = 25. The
        // smaller one drops 60% of its loss, 15, as five foods worth 3.
        Scene.Game.CollisionBetweenPlayers(big, small);
        Assert.Equal(245, big.currentScore);
        Assert.Equal(25, small.currentScore);
        Assert.Equal(5, small.myXpFoods.Count(food => food.gameObject.activeSelf && food.xpValue == 3));
    }

    [Fact]
    public void SpawnShieldKeepsTheScoreUntilItWearsOff()
    {
        var scene = new Scene().Play().Clear();
        var ai = scene.Spawn(1, 100, 10, 10);
        Scene.SetScore(scene.Human, 100);

        // The human is still shielded, so only the AI loses: 100 − 10 = 90.
        Scene.Game.CollisionBetweenPlayers(scene.Human, ai);
        Assert.Equal(100, scene.Human.currentScore);
        Assert.Equal(90, ai.currentScore);

        scene.Do("wait 2.5");
        // With the shield gone, the human loses a tenth of 90: 100 − 9 = 91.
        Scene.Game.CollisionBetweenPlayers(scene.Human, ai);
        Assert.Equal(91, scene.Human.currentScore);
    }

    [Fact]
    public void KillsBetweenAisGetNoCreditOrNotice()
    {
        var scene = new Scene().Play().Clear();
        var hunter = scene.Spawn(1, 100, 10, 10);
        var prey = scene.Spawn(2, 5, -10, -10);

        // The prey on 5 dies, but the hunter gets no kill and no notice shows.
        Scene.Game.CollisionBetweenPlayers(hunter, prey);
        Assert.Equal(0, hunter.totalKill);
        Assert.DoesNotContain("Killed", scene.Show());
        scene.Do("wait 1.5");
        Assert.False(prey.gameObject.activeSelf);
    }

    [Fact]
    public void AiPatrolsThenChasesFoodInReach()
    {
        var scene = new Scene().Play();
        var food = FarmManager.instance.foods[0];
        scene.Clear();
        var ai = scene.Spawn(1, 10, 10, 10);
        var patrol = ai.aiController.patrolState;
        Assert.Same(patrol, ai.aiController.currentState);
        // The AI starts in patrol; a zero random vector and a long timer hold it in place.
        patrol.randomMovementVector = Vector3.zero;
        patrol.timer = 100;
        Scene.Place(ai, 10, 10);
        food.SetActive(true);
        Scene.Place(food, 12.5f, 10);

        // Food 2.5 away comes within reach. Within 0.4 s the AI attacks, following that food, and
        // within 1.5 s more it eats it, 10 → 11.
        scene.Do("wait 0.4");
        Assert.Same(ai.aiController.attackState, ai.aiController.currentState);
        Assert.Same(food, ai.aiController.followGO);
        scene.Do("wait 1.5");
        Assert.Equal(11, ai.currentScore);
    }

    [Fact]
    public void AiFleesAMuchBiggerRival()
    {
        var scene = new Scene().Play().Clear();
        Scene.SetScore(scene.Human, 200);
        var ai = scene.Spawn(1, 10, 2.5f, 0);

        // An AI on 10 next to a human on 200 switches to avoiding within 0.4 s. Within 0.6 s more
        // it has moved away past x 3.
        scene.Do("wait 0.4");
        Assert.Same(ai.aiController.avoidingState, ai.aiController.currentState);
        scene.Do("wait 0.6");
        Assert.True(ai.transform.position.x > 3, ai.transform.position.ToString());
    }

    [Fact]
    public void AiCorneredWhileFleeingPatrolsAndStopsFleeingForTwoSeconds()
    {
        var scene = new Scene().Play().Clear();
        var controller = scene.Spawn(1, 10, 0, 10).aiController;
        // Placed near the corner at −19.6, −19.6 while fleeing the human, the AI is cornered
        // within 0.02 s and falls back to patrol. The corner flag clears within 2 s.
        Scene.Place(controller, -19.6f, -19.6f);
        controller.followGO = scene.Human.gameObject;
        controller.currentState = controller.avoidingState;

        scene.Do("wait 0.02");
        Assert.True(controller.isCorner);
        Assert.Same(controller.patrolState, controller.currentState);
        scene.Do("wait 2");
        Assert.False(controller.isCorner);
    }

    [Fact]
    public void TeamsDealsAlternatingColoursAndTeammatesDoNotBump()
    {
        var scene = new Scene().Play(GameManager.GameMode.Teams).Clear();
        // The six spinners alternate Blue and Red starting with the human at index 0, so AI 2 is a
        // teammate and AI 1 a rival.
        Assert.Equal(new[] { TeamColor.Blue, TeamColor.Red, TeamColor.Blue, TeamColor.Red, TeamColor.Blue, TeamColor.Red },
            Scene.Game.playerList.Select(player => player.currentTeamModeColor));
        scene.Do("wait 2.5");
        var mate = scene.Spawn(2, 50, 10, 10);
        var rival = scene.Spawn(1, 50, -10, -10);
        Scene.SetScore(scene.Human, 100);

        // A bump with the teammate changes neither score.
        Scene.Place(mate, 0.9f, 0);
        scene.Do("wait 0.1");
        Assert.Equal(100, scene.Human.currentScore);
        Assert.Equal(50, mate.currentScore);

        Scene.Place(mate, 10, 10);
        // A bump with the rival does: 100 − 5 = 95 and 50 − 10 = 40.
        Scene.Place(rival, 0, 0.9f);
        scene.Do("wait 0.1");
        Assert.Equal(95, scene.Human.currentScore);
        Assert.Equal(40, rival.currentScore);
    }

    [Fact]
    public void TagModeTaggedSpinnerRespawnsInItsTaggersColour()
    {
        var scene = new Scene().Play(GameManager.GameMode.Tag).Clear();
        Assert.Equal(new[] { TagColor.Blue, TagColor.Red, TagColor.Green, TagColor.Purple, TagColor.Blue, TagColor.Red },
            Scene.Game.playerList.Select(player => player.currentTagModeColor));
        var tagged = scene.Spawn(1, 5, 10, 10);
        Scene.SetScore(scene.Human, 100);

        // The human on 100 tags the Red AI on 5. It is gone within 1.5 s and back within 8 s more
        // in the human's Blue.
        Scene.Game.CollisionBetweenPlayers(scene.Human, tagged);
        scene.Do("wait 1.5");
        Assert.False(tagged.gameObject.activeSelf);
        scene.Do("wait 8");
        Assert.True(tagged.gameObject.activeSelf);
        Assert.Equal(TagColor.Blue, tagged.currentTagModeColor);
    }

    [Fact]
    public void TagModeEndsWhenOneColourHoldsEveryone()
    {
        var scene = new Scene().Play(GameManager.GameMode.Tag);
        // With every spinner Blue, the win text shows within 1 s, the statistics replace it 4 s
        // later, and lastGameMode becomes Last.
        foreach (var player in Scene.Game.playerList)
            player.currentTagModeColor = TagColor.Blue;

        Assert.Contains("Blue Has Won The Game !", scene.Do("wait 1", "show"));
        var end = scene.Do("wait 4", "show");
        Assert.Contains("PlayerStatisticPanel", end);
        Assert.DoesNotContain("Has Won", end);
        Assert.Equal(GameManager.GameMode.Last, Scene.Game.lastGameMode);
    }

    [Fact]
    public void ScoreboardRanksTheSpinnersEveryTwoSecondsWithTheHumanOnTheLastBar()
    {
        var scene = new Scene().Play().Clear();
        for (var i = 1; i <= 5; i++)
            Scene.SetScore(scene.Ai(i), 10 * i);
        Scene.SetScore(scene.Human, 5);

        // At the first refresh, after 2 s, the top bar holds the AI on 50. The fourth bar shows
        // the human in green even though it ranks last on 5.
        var board = scene.Do("wait 2.1", "show");
        Assert.Contains($"ScoreBar1\n        Text: \"{scene.Ai(5).name} : 50\"", board);
        Assert.Contains("ScoreBar4\n        Text: \"Player : 5\"", board);
        Assert.Equal(Color.green, BarText(4).color);

        Scene.SetScore(scene.Human, 100);
        // Raised to 100, the human tops the board at the next refresh, 2 s later.
        Assert.Contains("ScoreBar1\n        Text: \"Player : 100\"", scene.Do("wait 2", "show"));
    }

    [Fact]
    public void ScoreboardLastBarShowsTheNextRankWhenTheHumanIsOnTop()
    {
        var scene = new Scene().Play().Clear();
        for (var i = 1; i <= 5; i++)
            Scene.SetScore(scene.Ai(i), 10 * i);
        Scene.SetScore(scene.Human, 100);

        // With the human on top, the fourth bar shows the fourth rank in white. That is the AI on
        // 30, after 100, 50 and 40.
        Assert.Contains($"ScoreBar4\n        Text: \"{scene.Ai(3).name} : 30\"", scene.Do("wait 2.1", "show"));
        Assert.Equal(Color.white, BarText(4).color);
    }

    [Fact]
    public void ScoreboardTintsTeamsAndCountsTagColours()
    {
        var scene = new Scene().Play(GameManager.GameMode.Teams).Clear();
        for (var i = 1; i <= 5; i++)
            Scene.SetScore(scene.Ai(i), 10 * i);
        scene.Do("wait 2.1");
        var ui = InGameUIManager.instance;
        // Bars are tinted by team: the AI on 50 sits at index 5 (Red) and the one on 40 at index 4
        // (Blue).
        Assert.Equal(ui.scoreBoardRedColor, Engine.Find("ScoreBar1").GetComponent<Image>().color);
        Assert.Equal(ui.scoreBoardBlueColor, Engine.Find("ScoreBar2").GetComponent<Image>().color);
        Scene.SetScore(scene.Human, 100);
        Assert.Contains($"ScoreBar4\n        Text: \"{scene.Ai(3).name} : 30\"", scene.Do("wait 2", "show"));
        var teamColor = scene.Ai(3).currentTeamModeColor == TeamColor.Blue ? ui.scoreBoardBlueColor : ui.scoreBoardRedColor;
        Assert.Equal(teamColor, Engine.Find("ScoreBar4").GetComponent<Image>().color);

        var tag = new Scene().Play(GameManager.GameMode.Tag).Do("wait 2", "show");
        // In Tag mode the bars count spinners per colour: Blue holds indices 0 and 4, Purple only
        // index 3.
        Assert.Contains("ScoreBar1\n        Text: \"BLUE - 2 Player\"", tag);
        Assert.Contains("ScoreBar4\n        Text: \"PURPLE - 1 Player\"", tag);
    }

    [Fact]
    public void PauseAsksAndLeavingEndsTheRound()
    {
        var scene = new Scene().Play();
        Assert.Contains("ExitPanel", scene.Do("InGame ClickPauseButton", "show"));
        // Answering false closes the exit panel and the round goes on.
        var stay = scene.Do("InGame ClickExitPanelAnswer false", "wait 2", "show");
        Assert.DoesNotContain("ExitPanel", stay);
        Assert.Contains("Spinner Player", stay);

        Assert.Contains("PlayerStatisticPanel", scene.Leave());
    }

    [Fact]
    public void EndOfRoundShowsStatisticsPaysCoinsAndTheVideoBonus()
    {
        var scene = new Scene().Play().Clear();
        // Score 900 earns a tenth, 90 coins, which are saved at once. The video offers 30% more,
        // 27, for 117 in all, after which its button is gone.
        Scene.SetScore(scene.Human, 900);
        scene.Human.totalKill = 2;

        var stats = scene.Leave();
        Assert.Contains("Max Score : 900", stats);
        Assert.Contains("Total Kills : 2", stats);
        Assert.Contains("Time Alive : 00:00:01", stats);
        Assert.Contains("Earned Coin : 90", stats);
        Assert.Contains("VideoAdsButton\n        Text: \"+27\"", stats);
        Assert.Equal(90, ZPlayerPrefs.GetInt("Coin"));

        Assert.Contains("Ad: rewarded video played", scene.Do("InGame ClickPlayerStatisticPanelVideoAdsButton"));
        var paid = scene.Show();
        Assert.Contains("Earned Coin : 117", paid);
        Assert.DoesNotContain("VideoAdsButton", paid);
        Assert.Contains("\n    CoinText: \"117\"", scene.Do("InGame ClickPlayerStatisticPanelExitButton", "show"));
    }

    [Theory]
    [InlineData(80, false)]
    [InlineData(84, true)]
    public void StatisticsFormatTimeAliveAndOfferTheVideoFromABonusOf25(int earned, bool offered)
    {
        var scene = new Scene().Play();
        // 3725.4 s is 1 h 2 min 5 s. The bonus is 30% of the coins earned, so 80 gives 24 with no
        // video offered, while 84 gives 25.2 and the video.
        InGameUIManager.instance.ShowPlayerStatisticPanel(earned * 10, 0, 3725.4f, earned);
        var stats = scene.Show();
        Assert.Contains("Time Alive : 01:02:05", stats);
        Assert.Equal(offered, stats.Contains("VideoAdsButton"));
    }

    [Fact]
    public void ASecondRoundStartsWithoutTheTimersOfTheFirst()
    {
        var scene = new Scene().Play();
        var ai = scene.Ai(1);
        scene.Do("wait 0.3");
        Scene.SetScore(scene.Human, 100);
        Scene.SetScore(ai, 5);
        // The human kills the AI in the first round just before leaving it.
        Scene.Game.CollisionBetweenPlayers(scene.Human, ai);
        scene.Leave();

        scene.Do("InGame ClickPlayerStatisticPanelExitButton", "Menu ClickPlayButton", "wait 1.1");
        Assert.True(ai.gameObject.activeSelf);
        Scene.SetScore(ai, 777);
        // The AI keeps its 777 through 8 s of the second round, so nothing scheduled in the first
        // round resets it.
        scene.Do("wait 8");
        Assert.True(ai.currentScore > 700, ai.currentScore.ToString());
    }

    [Fact]
    public void CamerasFollowTheHumanSpinner()
    {
        var scene = new Scene().Play().Clear();
        // After 3 s of diagonal drag, the main camera sits on the human's x, 10 behind on z and
        // above y 4.9. The follow camera stays within 1.5 of the human at height 10.
        scene.Do("touch 300 300", "drag 400 400", "wait 3");
        var human = scene.Human.transform.position;

        var main = Engine.Find("Main Camera").transform.position;
        Assert.Equal(human.x, main.x, 2);
        Assert.Equal(human.z - 10, main.z, 2);
        Assert.True(main.y > 4.9f, main.ToString());
        var follow = Engine.Find("Follow Camera").transform.position;
        Assert.True(Math.Abs(follow.x - human.x) < 1.5f && Math.Abs(follow.z - human.z) < 1.5f, follow + " " + human);
        Assert.Equal(10, follow.y);
    }

    [Fact]
    public void JsonHelperWritesAndReadsArraysUnderItems()
    {
        var games = new[] { new MyGamesData { Name = "A", Price = 5 }, new MyGamesData { Name = "B", Visible = 1 } };
        // JsonHelper wraps the array as the items field of an object. True requests indented
        // output, and carriage returns are stripped before comparing.
        var json = JsonHelper.ToJson(games, true);
        Assert.StartsWith("{\n  \"items\": [", json.Replace("\r", ""));

        // Reading the text back restores each entry's fields in order.
        var read = JsonHelper.FromJson<MyGamesData>(json);
        Assert.Equal(new[] { "A", "B" }, read.Select(game => game.Name));
        Assert.Equal(5, read[0].Price);
        Assert.Equal(1, read[1].Visible);
    }
}
