// The chosen graphics quality, read by the shapes and the level complete popup.
public class QualityManager
{
    public enum QualityLevel
    {
        Low,
        Medium,
        High
    }

    public struct QualityLevelSettings
    {
        public QualityLevel gameQuality;
        public QualityLevel materialQuality;

        public QualityLevelSettings(QualityLevel gameQuality, QualityLevel materialQuality)
        {
            this.gameQuality = gameQuality;
            this.materialQuality = materialQuality;
        }
    }

    public static QualityLevelSettings qualitySettings = new QualityLevelSettings(QualityLevel.High, QualityLevel.High);
}
