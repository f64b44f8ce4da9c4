/*
 * Keeps the smallest distance seen, the angle at which it was seen, and the last reported type. A
 * distance of float.MaxValue marks the record as empty.
 */
namespace Assets.Game.UI.Tests.Contracts
{
    public class DistanseAngle
    {
        public int TypeId;
        public float Distanse;
        public float Angle;

        public bool IsEmpty
        {
            get { return Distanse == float.MaxValue; }
        }

        public void Clear()
        {
            Distanse = float.MaxValue;
            TypeId = -1;
            Angle = -1f;
        }

        /// <summary>
        /// TypeId is overwritten on every call. Angle and distance change only on a strictly
        /// smaller distance, so a tie keeps the earlier angle.
        /// </summary>
        public void Check(float distanse, float angle, int typeId)
        {
            TypeId = typeId;
            if (Distanse > distanse)
            {
                Angle = angle;
                Distanse = distanse;
            }
        }
    }
}
