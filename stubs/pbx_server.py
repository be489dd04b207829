#!/usr/bin/env python3
"""Stand-in for the PBX's REST server: the token, call, meeting and phonebook paths that the add-in
calls, over a JSON data file, bound to 127.0.0.1. Meetings live in memory for the run.

Usage: pbx_server.py PORT DATAFILE   (PORT 0 picks a free port; the first line printed names it)
"""
import hashlib, json, random, secrets, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

API = '/RESTful/index.php/v1/'
MEETING = 'virtualmeeting/virtualmeeting/'
data = {}
tokens = set()
meetings = {}
next_id = [1]


def md5(text):
    return hashlib.md5(text.encode()).hexdigest()


def new_id():
    next_id[0] += 1
    return str(next_id[0])


def save_meeting(meeting_id, form):
    """Stores a meeting from FormData's fields; the attendees keep their ids or get new ones."""
    if not form.get('title'):
        return {'success': False, 'errors': {'title': 'The title is required'}}
    old = meetings.get(meeting_id, {})
    known = {a['id']: a for a in old.get('attendees', [])}
    attendees = []
    for a in json.loads(form.get('attendees') or '[]'):
        kept = known.get(a.get('attendee_id') or '')
        attendees.append({
            'id': kept['id'] if kept else new_id(),
            'attendee_name': a.get('attendee_name'), 'attendee_email': a.get('attendee_email'),
            'attendee_number': a.get('attendee_number'), 'attendee_role': a.get('attendee_role'),
            'attendee_autodialout': a.get('attendee_autodialout'),
            'attendee_access_code': kept['attendee_access_code'] if kept else '%06d' % random.randrange(10**6)})
    meeting = {key: form.get(key, '') for key in ('username', 'company', 'title', 'location', 'description',
               'autodialout', 'type', 'conference', 'guestallownumber', 'sfbgatewayvmr')}
    meeting.update(id=meeting_id, attendees=attendees,
                   access_code=old.get('access_code') or '%06d' % random.randrange(10**6),
                   starttime=form.get('start_date', '') + ' ' + form.get('start_time', '') + ':00',
                   stoptime=form.get('stop_date', '') + ' ' + form.get('stop_time', '') + ':00')
    meetings[meeting_id] = meeting
    return {'success': True, 'meeting_id': meeting_id, 'attendees_id': [a['id'] for a in attendees]}


def phonebook(query):
    folders = json.loads(query.get('folder', '[]'))
    key = query.get('query', '').lower()
    found = [r for f in folders for r in data['phonebook'].get(f, [])
             if any(key in (v or '').lower() for v in r.values())]
    found = found[:int(query.get('limit') or len(found))]
    return {'count': len(found), 'list': found}


def answer(path, query, form, token):
    if path == API + '/post/api/token/request':
        account = data['account']
        if form.get('username') == account['username'] and form.get('data') == md5(md5(account['password']) + '@taldaro'):
            token = secrets.token_hex(16)
            tokens.add(token)
            return {'success': True, 'token': token}
        return {'success': False, 'errors': 'Invalid username or password'}
    if token not in tokens:
        return {'success': False, 'errors': 'Invalid token'}
    if path == API + '/post/frsipswitchboard/call/make':
        print('CALL to=' + form.get('to', ''), flush=True)
        return {'success': True}
    if path == API + 'post/frsipswitchboard/user/recache':
        return {'success': True, 'serverTimeZoneOffset': data['serverTimeZoneOffset']}
    if path == API + MEETING + 'view/form':
        return data['form']
    if path == API + MEETING + 'view/list':
        mine = list(meetings.values())
        return {'count': len(mine), 'list': [{k: m[k] for k in ('id', 'username', 'title', 'location', 'company',
                 'starttime', 'stoptime', 'access_code')} for m in mine]}
    if path == API + 'get/phonebook/contact/view/list':
        return phonebook(query)
    if path == API + 'post/' + MEETING:
        return save_meeting(new_id(), form)
    for verb in ('put', 'delete', 'get'):
        prefix = (API + verb + '/' if verb != 'get' else '/RESTful/index.php/') + MEETING
        if path.startswith(prefix):
            meeting_id = path[len(prefix):]
            if meeting_id not in meetings:
                return {'success': False, 'errors': 'No such meeting'}
            if verb == 'put':
                return save_meeting(meeting_id, form)
            if verb == 'delete':
                del meetings[meeting_id]
                return {'success': True}
            return meetings[meeting_id]
    return {'success': False, 'errors': 'Unknown path ' + path}


class Handler(BaseHTTPRequestHandler):
    def handle_request(self):
        url = urlsplit(self.path)
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0)).decode()
        single = lambda q: {k: v[0] for k, v in parse_qs(q, keep_blank_values=True).items()}
        result = answer(url.path, single(url.query), single(body), self.headers.get('X-frSIP-API-Token'))
        out = json.dumps(result).encode()
        self.send_response(200)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(out)))
        self.end_headers()
        self.wfile.write(out)

    def do_GET(self):
        self.handle_request()

    def do_POST(self):
        self.handle_request()

    def log_message(self, *args):
        pass


if __name__ == '__main__':
    with open(sys.argv[2]) as f:
        data = json.load(f)
    server = ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler)
    print('listening on http://127.0.0.1:%d' % server.server_port, flush=True)
    server.serve_forever()
