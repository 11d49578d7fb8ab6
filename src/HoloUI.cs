// An empty namespace: DailyChallengeButton imports it and uses nothing from it.
namespace HoloUI
{
}
