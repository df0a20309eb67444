/*
 * Starts a match through the headless match service, retrying a null result up to ten times and
 * blocking the calling thread between attempts.
 */
using Galmetec.ServerEngine.Client.Service;
using Galmetec.ServerEngine.Client.Model;
using System.Threading;

namespace Assets._Manager.Service
{
    class HeadlessServiceManager
    {
        private readonly HeadlessMatchService _headlessMatchService;
        public HeadlessServiceManager(HeadlessMatchService service)
        {
            _headlessMatchService = service;
        }

        public Match ServiceMatchStart(Match match)
        {
            for (int i = 0; i < 10; i++)
            {
                Match serviceResult = _headlessMatchService.StartMatch(match);
                if (serviceResult != null)
                    return serviceResult;
                
                // The pause is 100 ms times the attempt index: 0 ms after the first failure, then
                // 100 up to 900 ms, 4.5 s in all before null is returned.
                Thread.Sleep(100*i);
            }
            return null;
        }
    }
}
