/*
 * Keeps the RatingSystemConfig it is built with in a private field and has no other members.
 */
namespace DalraVo.TransportLayer
{
    public class RatingSystem
    {
        private RatingSystemConfig ratingSystemConfig;

        public RatingSystem(RatingSystemConfig ratingSystemConfig)
        {
            this.ratingSystemConfig = ratingSystemConfig;
        }
    }
}
