/*
 * Fetches the current plan and the list of plans, both asynchronously.
 */
using BrariVo.Data.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVo.Data.Model;
using ZalbeVo;

namespace BrariVo.Data.Services
{
    public interface IPlanService
    {
        Task<BrariVoPlan> GetPlan();
        Task<List<BrariVoPlan>> GetPlans();
    }
}
