/*
 * Implements IPlanService by forwarding both calls straight to the wrapper and returning its tasks
 * unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using ZalbeVo;

namespace BrariVo.Common.Services
{
    public class PlanService : ServiceBase, IPlanService
    {
        public PlanService(IBrariVoWrapper wrapper) : base(wrapper)
        {
        }

        public Task<List<BrariVoPlan>> GetPlans()
        {
            return _brariVoWrapper.GetPlans();
        }

        public Task<BrariVoPlan> GetPlan()
        {
            return _brariVoWrapper.GetPlan();
        }
    }
}
