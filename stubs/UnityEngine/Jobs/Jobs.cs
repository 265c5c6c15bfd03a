// Stand-in for the Unity engine (Unity.Jobs): parallel-for jobs run at Schedule, on the calling thread.
namespace Unity.Jobs
{
    /// <summary>A job run once per index.</summary>
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    /// <summary>Handle of a scheduled job; the job is already done when it is returned.</summary>
    public struct JobHandle
    {
        public bool IsCompleted => true;

        public void Complete()
        {
        }
    }

    /// <summary>Schedule for IJobParallelFor.</summary>
    public static class IJobParallelForExtensions
    {
        /// <summary>Runs Execute(i) for every i in [0, arrayLength) now, on this thread.</summary>
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default(JobHandle)) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++)
            {
                jobData.Execute(i);
            }
            return default(JobHandle);
        }
    }
}
