// Stand-in for the GameCenter plug-in: the score type the code names.
public class GameCenterScore
{
}
