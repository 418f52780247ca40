/*
 * Gets the list of plans and a single plan through the wrapper.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeVo;

namespace BrariVo.Common.Services
{
    public interface IPlanService
    {
        Task<BrariVoPlan> GetPlan();
        Task<List<BrariVoPlan>> GetPlans();
    }
}
